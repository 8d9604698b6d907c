// Stand-in for the ad service: it prints the request and shows nothing.
using System;
using System.Globalization;

public static class AdManager
{
	public static void ShowAd(float delay)
	{
		Console.WriteLine("[ad] in " + delay.ToString(CultureInfo.InvariantCulture) + " s");
	}
}
