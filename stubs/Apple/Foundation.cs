// Stands in for Apple's Foundation (the Mac host is not on these machines): only the members the
// code calls. NSDictionary files are property lists in Apple's XML form (string values only);
// the binary form asked for is written as XML too. NSBundle.MainBundle is the program's folder.
using System.Reflection;
using System.Xml.Linq;

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public class NSObject
	{
	}

	public class NSString : NSObject
	{
		private readonly string value;

		public NSString(string value)
		{
			this.value = value;
		}

		public override string ToString() => value;

		public override bool Equals(object obj) => obj is NSString other && other.value == value;

		public override int GetHashCode() => value?.GetHashCode() ?? 0;
	}

	public class NSSet<T> : NSObject, IEnumerable<T>
	{
		private readonly List<T> items;

		public NSSet(params T[] items)
		{
			this.items = items.Distinct().ToList();
		}

		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class NSError : NSObject
	{
		public NSError(string localizedDescription)
		{
			LocalizedDescription = localizedDescription;
		}

		public string LocalizedDescription { get; }
	}

	public class NSData : NSObject
	{
		private readonly byte[] bytes;

		public NSData(byte[] bytes)
		{
			this.bytes = bytes;
		}

		public byte[] ToArray() => (byte[])bytes.Clone();
	}

	public class NSDictionary : NSObject
	{
		protected readonly Dictionary<string, NSObject> Entries = new();

		public NSDictionary()
		{
		}

		public NSDictionary(object key, object value)
		{
			Entries[key.ToString()!] = value as NSObject ?? new NSString(value?.ToString());
		}

		/// <summary>
		/// Null when the key is absent.
		/// </summary>
		public NSObject this[string key] => Entries.GetValueOrDefault(key);

		internal IReadOnlyDictionary<string, NSObject> ToReadOnly() => Entries;

		/// <summary>
		/// Reads a property list file; null when it is missing or not a dictionary.
		/// </summary>
		public static NSDictionary FromFile(string path)
		{
			var dictionary = new NSDictionary();
			return dictionary.TryLoad(path) ? dictionary : null;
		}

		protected bool TryLoad(string path)
		{
			try
			{
				var dict = XDocument.Load(path).Root?.Element("dict");
				if (dict == null)
					return false;
				var elements = dict.Elements().ToList();
				for (int i = 0; i + 1 < elements.Count; i += 2)
				{
					if (elements[i].Name == "key")
						Entries[elements[i].Value] = new NSString(elements[i + 1].Value);
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		internal XDocument ToPropertyList()
		{
			var dict = new XElement("dict");
			foreach (var entry in Entries)
			{
				dict.Add(new XElement("key", entry.Key));
				dict.Add(new XElement("string", entry.Value?.ToString() ?? ""));
			}

			return new XDocument(new XDeclaration("1.0", "UTF-8", null),
				new XDocumentType("plist", "-//Apple//DTD PLIST 1.0//EN", "http://www.apple.com/DTDs/PropertyList-1.0.dtd", null),
				new XElement("plist", new XAttribute("version", "1.0"), dict));
		}
	}

	public class NSMutableDictionary : NSDictionary
	{
		public static new NSMutableDictionary FromFile(string path)
		{
			var dictionary = new NSMutableDictionary();
			return dictionary.TryLoad(path) ? dictionary : null;
		}

		public static NSMutableDictionary FromDictionary(NSDictionary source)
		{
			var dictionary = new NSMutableDictionary();
			if (source != null)
			{
				foreach (var entry in source.ToReadOnly())
					dictionary.Entries[entry.Key] = entry.Value;
			}

			return dictionary;
		}

		public void SetValueForKey(NSObject value, NSString key)
		{
			Entries[key.ToString()] = value;
		}
	}

	public enum NSPropertyListFormat
	{
		OpenStepFormat = 1,
		XmlFormat_v1_0 = 100,
		BinaryFormat_v1_0 = 200
	}

	public enum NSPropertyListWriteOptions : ulong
	{
		Immutable = 0
	}

	public static class NSPropertyListSerialization
	{
		public static NSData DataWithPropertyList(NSObject plist, NSPropertyListFormat format, NSPropertyListWriteOptions options, out NSError error)
		{
			error = null;
			if (plist is not NSDictionary dictionary)
			{
				error = new NSError("Only dictionaries can be written.");
				return null;
			}

			using var stream = new MemoryStream();
			dictionary.ToPropertyList().Save(stream);
			return new NSData(stream.ToArray());
		}
	}

	public class NSBundle : NSObject
	{
		private static NSBundle mainBundle;

		public static NSBundle MainBundle => mainBundle ??= new NSBundle();

		/// <summary>
		/// The folder the program runs from, where its resources are copied.
		/// </summary>
		public string ResourcePath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

		/// <summary>
		/// Info.plist beside the program when there is one, otherwise the versions of the program's
		/// assembly (CFBundleShortVersionString: its informational version; CFBundleVersion: its
		/// version).
		/// </summary>
		public NSDictionary InfoDictionary
		{
			get
			{
				var infoPlist = NSDictionary.FromFile(Path.Combine(ResourcePath, "Info.plist"));
				if (infoPlist != null)
					return infoPlist;

				var assembly = Assembly.GetEntryAssembly();
				var version = assembly?.GetName().Version?.ToString() ?? "";
				var shortVersion = assembly?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion.Split('+')[0] ?? version;
				var dictionary = NSMutableDictionary.FromDictionary(new NSDictionary("CFBundleVersion", version));
				dictionary.SetValueForKey(new NSString(shortVersion), new NSString("CFBundleShortVersionString"));
				return dictionary;
			}
		}
	}
}
