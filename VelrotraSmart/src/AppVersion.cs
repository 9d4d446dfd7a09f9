/*
 * Holds a three-part version number (major, minor, build) that can be serialized by data contract,
 * converted to and from System.Version, printed as "a.b.c" and parsed back with TryParse. Compare
 * orders two values field by field, and all six comparison operators are built on it, so a change
 * to Compare changes every operator.
 */
using System;
using System.Runtime.Serialization;

namespace Velrotra.Smart
{
	[DataContract]
	public struct AppVersion
	{
		[DataMember]
		public readonly int Major;

		[DataMember]
		public readonly int Minor;

		[DataMember]
		public readonly int Build;

		/// <summary>
		/// The fourth component of the returned Version is always 0.
		/// </summary>
		public Version Version { get { return new Version(Major, Minor, Build, 0); } }

		public AppVersion(int major, int minor, int build)
		{
			Major = major;
			Minor = minor;
			Build = build;
		}

		public AppVersion(Version version)
		{
			Major = version.Major;
			Minor = version.Minor;
			Build = version.Build;
		}

		public override string ToString()
		{
			return string.Format("{0}.{1}.{2}", Major, Minor, Build);
		}

		/// <summary>
		/// Major decides first, then Minor, then Build; e.g. 1.10.0 against 1.9.5 returns 1 because
		/// Minor 10 beats 9 before Build is looked at.
		/// </summary>
		public static int Compare(AppVersion ver1, AppVersion ver2)
		{
			if (ver1.Major > ver2.Major)
     			return 1;
    		if (ver1.Major < ver2.Major)
    			return -1;
    		if (ver1.Minor > ver2.Minor)
    			return 1;
    		if (ver1.Minor < ver2.Minor)
    			return -1;
    		if (ver1.Build > ver2.Build)
    			return 1;
    		if (ver1.Build < ver2.Build)
    			return -1;
			return 0;
		}

		public static bool operator != (AppVersion v1, AppVersion v2)
		{
			return Compare(v1, v2) != 0;
		}

		public static bool operator < (AppVersion v1, AppVersion v2)
		{
			return Compare(v1, v2) < 0;
		}

		public static bool operator <= (AppVersion v1, AppVersion v2)
		{
			return Compare(v1, v2) <= 0;
		}

		public static bool operator == (AppVersion v1, AppVersion v2)
		{
			return Compare(v1, v2) == 0;
		}

		public static bool operator > (AppVersion v1, AppVersion v2)
		{
			return Compare(v1, v2) > 0;
		}

		public static bool operator >= (AppVersion v1, AppVersion v2)
		{
			return Compare(v1, v2) >= 0;
		}

		public static bool TryParse(string str, out AppVersion version)
		{
			var tokens = str.Split('.');
			int major, minor, build;
			if (tokens.Length == 3 && int.TryParse(tokens[0], out major) &&
					int.TryParse(tokens[1], out minor) && int.TryParse(tokens[2], out build))
			{
				version = new AppVersion(major, minor, build);
				return true;
			}
			else
			{
				version = new AppVersion();
				return false;
			}
		}
	}
}
