/// <summary>
/// Seconds left until the free cash reward; the main and shop screens show it as a countdown.
/// </summary>
public class s_FreeCashTimer {
	public static double StartTime = 0;
}
