namespace GameSlyce {
	public class Util {

		/// <summary>
		/// The int that s holds, or 0 where it holds none.
		/// </summary>
		public static int convertStringToInt (string s) {
			int value;
			int.TryParse (s, out value);
			return value;
		}
	}
}
