// Plain singleton base: one instance of T, made on first use, reached by Instance or GetInstance().
namespace Assets.Script.Plugin.Utilities
{
	public class Singleton<T> where T : class, new()
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new T();
				}
				return s_instance;
			}
		}

		public static T GetInstance()
		{
			return Instance;
		}
	}
}
