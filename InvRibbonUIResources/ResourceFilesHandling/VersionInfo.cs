using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling
{
    /// <summary>
    /// A release of the software, written "2025", "2025.1", "2025.1.2" (dot separated numbers; missing parts are 0).
    /// Empty (no release) is older than every release.
    /// </summary>
    [TypeConverter(typeof(VersionInfoConverter))]
    public sealed class VersionInfo
    {
        private readonly int[] m_Parts;

        private VersionInfo(string raw, int[] parts)
        {
            RawVersionString = raw;
            m_Parts = parts;
        }

        public static VersionInfo Empty { get; } = new VersionInfo(string.Empty, new int[0]);

        public static IEqualityComparer<VersionInfo> Comparer { get; } = new VersionInfoEqualityComparer();

        /// <summary>The string the version was parsed from, as the host persists it.</summary>
        public string RawVersionString { get; }

        /// <summary>Parses "2025" or "2025.1"; null or blank gives Empty; anything else throws FormatException.</summary>
        public static VersionInfo ParseVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
                return Empty;
            string raw = version.Trim();
            string[] fields = raw.Split('.');
            int[] parts = new int[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                if (!int.TryParse(fields[i], NumberStyles.None, CultureInfo.InvariantCulture, out parts[i]))
                    throw new FormatException("Not a version: \"" + version + "\"");
            }
            int length = parts.Length;
            while (length > 1 && parts[length - 1] == 0)
                length--;
            Array.Resize(ref parts, length);
            return new VersionInfo(raw, parts);
        }

        /// <summary>Negative when a is older than b, 0 when they name the same release, positive when a is newer.
        /// Null counts as Empty, which is older than every release.</summary>
        public static int Compare(VersionInfo a, VersionInfo b)
        {
            int[] x = (a ?? Empty).m_Parts;
            int[] y = (b ?? Empty).m_Parts;
            if (x.Length == 0 || y.Length == 0)
                return x.Length == 0 ? (y.Length == 0 ? 0 : -1) : 1;
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int cmp = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (cmp != 0)
                    return cmp;
            }
            return 0;
        }

        public override string ToString()
        {
            return RawVersionString;
        }

        private sealed class VersionInfoEqualityComparer : IEqualityComparer<VersionInfo>
        {
            public bool Equals(VersionInfo a, VersionInfo b)
            {
                return Compare(a, b) == 0;
            }

            public int GetHashCode(VersionInfo v)
            {
                return (v ?? Empty).m_Parts.Aggregate(17, (hash, part) => hash * 31 + part);
            }
        }
    }

    /// <summary>Lets XAML data set VersionInfo properties from strings such as "2025".</summary>
    public class VersionInfoConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            return text != null ? VersionInfo.ParseVersion(text) : base.ConvertFrom(context, culture, value);
        }
    }
}
