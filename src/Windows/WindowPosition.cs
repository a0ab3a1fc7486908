/*
 * Four positions, Left, Right, Top and Bottom, with explicit values 0 to 3.
 */
namespace WpfDock.Windows {
    public enum WindowPosition {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3,
    }
}
