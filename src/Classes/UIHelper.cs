using System.Windows;
using System.Windows.Media;

namespace WpfDock.Classes
{
    internal static class UIHelper
    {
        /// <summary>
        /// Finds a parent of a given item on the visual tree.
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="child">A direct or indirect child of the
        /// queried item.</param>
        /// <returns>The first parent item that matches the submitted
        /// type parameter. If not matching item can be found, a null
        /// reference is being returned.</returns>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get the parent object
            DependencyObject parentObject = GetParentObject(child);

            //we've reached the end of the tree
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // The first ancestor of type T is returned, so nested matches resolve to the closest
            // one.
            if (parent != null)
                return parent;

            //use recursion to proceed with next level
            return parentObject.TryFindParent<T>();
        }

        /// <summary>
        /// This method is an alternative to WPF's
        /// <see cref="VisualTreeHelper.GetParent"/> method, which also
        /// supports content elements. Do note, that for content elements,
        /// this method falls back to the logical tree of the element.
        /// </summary>
        /// <param name="child">The item to be processed.</param>
        /// <returns>The submitted item's parent, if available. Otherwise
        /// null.</returns>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null) return null;

            // Content elements such as Run or Paragraph are not Visuals, so
            // VisualTreeHelper.GetParent would throw for them; they must be handled before the
            // visual fallback.
            ContentElement contentElement = child as ContentElement;
            if (contentElement != null)
            {
                // ContentOperations gives the content host parent, which is tried before the
                // logical parent.
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                    return parent;

                FrameworkContentElement fce = contentElement as FrameworkContentElement;
                // A ContentElement that is not a FrameworkContentElement has no logical Parent, so
                // the walk ends here with null.
                return fce != null ? fce.Parent : null;
            }

            //if it's not a ContentElement, rely on VisualTreeHelper
            FrameworkElement element = child as FrameworkElement;
            if (element != null)
            {
                // The logical parent wins over the visual parent, so template parts may be skipped
                // for elements that have one.
                DependencyObject parent = element.Parent;
                if (parent != null)
                    return parent;
            }

            // Reached for visuals without a logical parent, such as template-generated elements,
            // and for non-framework visuals.
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Tries to locate a given item within the visual tree,
        /// starting with the dependency object at a given position. 
        /// </summary>
        /// <typeparam name="T">The type of the element to be found
        /// on the visual tree of the element at the given location.</typeparam>
        /// <param name="reference">The main element which is used to perform
        /// hit testing.</param>
        /// <param name="point">The position to be evaluated on the origin.</param>
        public static T TryFindFromPoint<T>(UIElement reference, Point point)
            where T : DependencyObject
        {
            // InputHitTest returns only elements visible to hit testing, so a point over a
            // disabled or non-hit-testable area yields null.
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null) return null;
            // The hit element itself counts as a match, which TryFindParent alone would skip since
            // it starts at the parent.
            if (element is T) return (T)element;

            return TryFindParent<T>(element);
        }
    }
}
