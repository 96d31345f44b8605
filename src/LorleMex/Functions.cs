/*
 * Declares a delegate shape for easing functions that take four doubles and return a double.
 */
namespace LorleMex {
    public delegate double EaseDelegate(double t, double b, double c, double d);
}
