/*
 * Names eight input actions: touch, tap, double tap, four directions and escape.
 */
namespace Elreno {
    public enum Actions {
        Touch,
        Tap,
        DoubleTap,
        Left,
        Right,
        Up,
        Down,
        Escape
    }
}
