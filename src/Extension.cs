using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace WpfDock
{
    public static class Extension
    {
        #region Trace

        public static string Trace(this string s)
        {
            Console.WriteLine(s);
            return s;
        }

        /// <summary>
        /// Returns the value unchanged so the call can sit inside an expression, for example
        /// list.Count.Trace() still yields the count.
        /// </summary>
        public static T Trace<T>(this T o)
        {
            Console.WriteLine(o == null ? "null" : o.ToString());
            return o;
        }

        #endregion

        #region ToSize

        public static Size ToSize(this System.Drawing.Size size)
        {
            // Integer pixel sizes become device-independent doubles with no scaling, so 32 by 16
            // stays 32 by 16. A negative width or height makes the WPF Size constructor throw.
            return new Size(size.Width, size.Height); 
        }


        #endregion


        #region Move

        /// <summary>
        /// Moves element in collection one position up
        /// </summary>
        public static void MoveUp<T>(this ObservableCollection<T> collection, T element)
        {
            if (collection == null) throw new ArgumentException("Collection is null");
            if (element == null) throw new ArgumentException("Element is null");
            // IndexOf finds the first equal entry, so with duplicates only the first occurrence
            // moves.
            int index = collection.IndexOf(element);
            if (index == -1) throw new ArgumentException("Element not in collection");
            // Moving the first entry up is a no-op rather than an error.
            if (index == 0) return; //already the top element
            collection.Move(index, index-1);
        }

        /// <summary>
        /// Moves element in collection one position down
        /// </summary>
        public static void MoveDown<T>(this ObservableCollection<T> collection, T element)
        {
            if (collection == null) throw new ArgumentException("Collection is null");
            if (element == null) throw new ArgumentException("Element is null");
            int index = collection.IndexOf(element);
            if (index == -1) throw new ArgumentException("Element not in collection");
            // An empty collection never gets here because IndexOf already returned -1 and threw.
            if (index == collection.Count - 1) return; //already the last element
            collection.Move(index, index + 1);
        }

        /// <summary>
        /// Moves element in collection one position up
        /// </summary>
        public static void MoveUp(this StringCollection collection, int index)
        {
            if (collection == null) throw new ArgumentException("Collection is null");
            if (index < 0 || index >= collection.Count) throw new ArgumentException("Index out of range");
            if (index == 0) return; //already the top element
            // StringCollection has no Move, so the entry is removed and reinserted.
            string temp = collection[index];
            collection.RemoveAt(index);
            collection.Insert(index-1, temp);
        }

        /// <summary>
        /// Moves element in collection one position down
        /// </summary>
        public static void MoveDown(this StringCollection collection, int index)
        {
            if (collection == null) throw new ArgumentException("Collection is null");
            if (index < 0 || index >= collection.Count) throw new ArgumentException("Index out of range");
            if (index == collection.Count - 1) return; //already the last element
            string temp = collection[index];
            // After removal the entries shift left by one, so inserting at index + 1 lands one
            // past the old slot: with a, b, c and index 0 the result is b, a, c.
            collection.RemoveAt(index);
            collection.Insert(index + 1, temp);
        } 
        #endregion
        
        
        /// <summary>
        /// Computes distance between left and top point of thicknesses as if in 2D Plane (x, y)
        /// </summary>
        public static double LeftTopDist(this Thickness t1, Thickness t2)
        {
            double dx = t1.Left - t2.Left;
            double dy = t1.Top - t2.Top;
            // Only Left and Top are compared; Right and Bottom are ignored. For margins (0,0) and
            // (3,4) the distance is 5.
            return Math.Sqrt(dx*dx + dy*dy);
        }

    }
}
