// Stands in for CodeStage.AntiCheat.ObscuredTypes (Anti-Cheat Toolkit): the values are kept plain.
namespace CodeStage.AntiCheat.ObscuredTypes
{
	/// <summary>
	/// Plain storage, no crypto key or cheat detection, unlike the toolkit.
	/// </summary>
	public struct ObscuredInt
	{
		private readonly int m_Value;

		private ObscuredInt(int value)
		{
			m_Value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt value)
		{
			return value.m_Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredInt other && m_Value == other.m_Value;
		}

		public override int GetHashCode()
		{
			return m_Value.GetHashCode();
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}

	public struct ObscuredFloat
	{
		private readonly float m_Value;

		private ObscuredFloat(float value)
		{
			m_Value = value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat value)
		{
			return value.m_Value;
		}

		public override bool Equals(object obj)
		{
			return obj is ObscuredFloat other && m_Value.Equals(other.m_Value);
		}

		public override int GetHashCode()
		{
			return m_Value.GetHashCode();
		}

		public override string ToString()
		{
			return m_Value.ToString();
		}
	}
}
