namespace LorleMex
{
	/// <summary>
	/// Cubic easing, in the EaseDelegate form: t elapsed time, b start value, c change, d duration.
	/// </summary>
	public class CsCubic
	{
		public static double EaseIn(double t, double b, double c, double d)
		{
			t /= d;
			return c * t * t * t + b;
		}

		public static double EaseOut(double t, double b, double c, double d)
		{
			t = t / d - 1;
			return c * (t * t * t + 1) + b;
		}
	}
}
