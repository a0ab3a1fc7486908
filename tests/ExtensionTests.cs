/*
 * Checks the MoveUp and MoveDown extensions. On an ObservableCollection they take an element; on a
 * StringCollection they take an index. Each moves its item one place by swapping it with its
 * neighbour.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Xunit;

namespace WpfDock.Tests
{
    public class ExtensionTests
    {
        [Fact]
        public void MoveUpAndDownShiftAnElementOfAnObservableCollection()
        {
            ObservableCollection<string> collection = new ObservableCollection<string> { "a", "b", "c" };

            collection.MoveDown("a");
            Assert.Equal(new[] { "b", "a", "c" }, collection);
            collection.MoveUp("c");
            Assert.Equal(new[] { "b", "c", "a" }, collection);
            // At the ends both calls leave the order as it was: "b" is already first and "a"
            // already last.
            collection.MoveUp("b");
            collection.MoveDown("a");
            Assert.Equal(new[] { "b", "c", "a" }, collection);

            // An element that is absent, a null element and a null collection all throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => collection.MoveUp("d"));
            Assert.Throws<ArgumentException>(() => collection.MoveDown(null));
            Assert.Throws<ArgumentException>(() => ((ObservableCollection<string>)null).MoveUp("a"));
        }

        [Fact]
        public void MoveUpAndDownShiftAnIndexOfAStringCollection()
        {
            StringCollection collection = new StringCollection();
            collection.AddRange(new[] { "a", "b", "c" });

            collection.MoveDown(0);
            Assert.Equal(new[] { "b", "a", "c" }, collection.Cast<string>());
            collection.MoveUp(2);
            Assert.Equal(new[] { "b", "c", "a" }, collection.Cast<string>());
            // Index 0 cannot move up and index 2, the last, cannot move down, so the order is
            // unchanged.
            collection.MoveUp(0);
            collection.MoveDown(2);
            Assert.Equal(new[] { "b", "c", "a" }, collection.Cast<string>());

            // An index outside the collection, and a null collection, throw ArgumentException.
            Assert.Throws<ArgumentException>(() => collection.MoveUp(3));
            Assert.Throws<ArgumentException>(() => collection.MoveDown(-1));
            Assert.Throws<ArgumentException>(() => ((StringCollection)null).MoveDown(0));
        }
    }
}
