/*
 * Formats an integer with a space between each three-digit group, counted from the right. For
 * example, 1234567 becomes "1 234 567 ", which ends in a space.
 */
using UnityEngine;

namespace Dalmevan
{
	public class Utils
	{
		public static string IntToStringSpecial(int number)
		{
			string value = number.ToString();
			char[] chars = value.ToCharArray();
			
			int index = chars.Length - 1;
			int resultingIndex = index;

			string resultingValue = string.Empty;

			for (int i = 0; i < chars.Length;i++) {
				
				if (i%3 == 0){
					resultingValue = " " + resultingValue; 
				}

				resultingIndex = index - i;

				resultingValue = chars[resultingIndex].ToString() + resultingValue;

			}
			return resultingValue;
		}
	}
}
