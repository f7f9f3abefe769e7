/*
 * Builds a string of the requested length from letters A–Z, using one shared Random.
 */
using System;
using System.Text;

namespace ValmeVan.Domain.Helpers
{
	public class RandomString
	{
		private static Random rnd = new Random();

		public static string GetRandomString(int Length)
		{            
			var RandString = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
			StringBuilder builder = new StringBuilder(Length);

			for (int i = 0; i < Length; i++)
			{
				// Next's upper bound is exclusive, giving indices 0 through 25.
				var howMany = rnd.Next(0, RandString.Length);
				builder.Append(RandString[howMany]);
			}

			return builder.ToString();

		}

	}
}
