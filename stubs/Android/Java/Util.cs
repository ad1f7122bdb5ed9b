// Stand-in for Java.Util.Regex and Java.Util.Zip (Mono.Android), on .NET's Regex and ZipArchive.
using System.IO;
using System.IO.Compression;

namespace Java.Util.Regex
{
    public sealed class Pattern : Java.Lang.Object
    {
        private readonly System.Text.RegularExpressions.Regex _regex;

        private Pattern(string regex)
        {
            // The pattern uses .NET regular expression syntax, so a Java-only construct such as a
            // possessive quantifier fails here.
            _regex = new System.Text.RegularExpressions.Regex(regex);
        }

        public static Pattern Compile(string regex) => new Pattern(regex);

        public Matcher Matcher(string input) => new Matcher(_regex, input);
    }

    public sealed class Matcher : Java.Lang.Object
    {
        private readonly System.Text.RegularExpressions.Regex _whole;
        private readonly string _input;

        internal Matcher(System.Text.RegularExpressions.Regex regex, string input)
        {
            _whole = new System.Text.RegularExpressions.Regex(@"\A(?:" + regex + @")\z");
            _input = input;
        }

        /// <summary>True when the whole input matches, as Java's matches() is.</summary>
        public bool Matches() => _whole.IsMatch(_input);
    }
}

namespace Java.Util.Zip
{
    public class ZipEntry : Java.Lang.Object
    {
        public ZipEntry(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Writes entries one after another into a zip archive on the given stream.</summary>
    public class ZipOutputStream : Java.Lang.Object
    {
        private ZipArchive _archive;
        private Stream _entryStream;

        public ZipOutputStream(Stream output)
        {
            // The archive leaves the given stream open when closed, unlike Java, whose Close also
            // closes the underlying stream.
            _archive = new ZipArchive(output, ZipArchiveMode.Create, true);
        }

        public void PutNextEntry(ZipEntry entry)
        {
            CloseEntry();
            _entryStream = _archive.CreateEntry(entry.Name).Open();
        }

        public void Write(byte[] buffer) => _entryStream.Write(buffer, 0, buffer.Length);

        public void CloseEntry()
        {
            _entryStream?.Dispose();
            _entryStream = null;
        }

        public void Close()
        {
            CloseEntry();
            _archive?.Dispose();
            _archive = null;
        }

        protected override void Dispose(bool disposing)
        {
            Close();
        }
    }
}
