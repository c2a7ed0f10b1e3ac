/*
 * Penner's easing equations: t the time, b the start value, c the change, d the duration.
 */
public static class Easing {
	public static double BounceEaseOut(double t, double b, double c, double d) {
		if((t /= d) < 1/2.75) return c*(7.5625*t*t)+b;
		if(t < 2/2.75) return c*(7.5625*(t -= 1.5/2.75)*t+.75)+b;
		if(t < 2.5/2.75) return c*(7.5625*(t -= 2.25/2.75)*t+.9375)+b;
		return c*(7.5625*(t -= 2.625/2.75)*t+.984375)+b;
	}

	public static double BounceEaseIn(double t, double b, double c, double d) {
		return c-BounceEaseOut(d-t, 0, c, d)+b;
	}

	public static double BackEaseOut(double t, double b, double c, double d) {
		double s = 1.70158;
		return c*((t = t/d-1)*t*((s+1)*t+s)+1)+b;
	}

	public static double CubicEaseOut(double t, double b, double c, double d) {
		return c*((t = t/d-1)*t*t+1)+b;
	}
}
