using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.Inventor.InvRibbonUIResources.ResourceFilesHandling
{
    /// <summary>
    /// Which highlighted commands the user has launched (auto-hide removes their mark), kept across sessions in
    /// the file HighlightNewCmdStates.txt of the folder given to Initialize: one launched command key a line,
    /// a key being "RibbonId.InternalName" or the bare internal name.
    /// </summary>
    public class HighlightNewCmdStates
    {
        public const string FileName = "HighlightNewCmdStates.txt";

        private readonly HashSet<string> m_KnownKeys;
        private readonly HashSet<string> m_LaunchedKeys;
        private string m_FilePath;

        private HighlightNewCmdStates()
        {
            m_KnownKeys = new HashSet<string>(StringComparer.Ordinal);
            m_LaunchedKeys = new HashSet<string>(StringComparer.Ordinal);
        }

        /// <summary>The states; in memory only until Initialize gives them a folder.</summary>
        public static HighlightNewCmdStates Instance { get; } = new HighlightNewCmdStates();

        /// <summary>Takes the keys of the commands involved in highlight new and reads the launched states saved in folder.</summary>
        public static void Initialize(string folder, string[] cmdKeys)
        {
            Instance.Load(string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, FileName), cmdKeys);
        }

        /// <summary>Records whether a command involved in highlight new was launched; other keys are ignored.</summary>
        public void Register(string key, bool launched)
        {
            if (key == null || !m_KnownKeys.Contains(key))
                return;
            bool changed = launched ? m_LaunchedKeys.Add(key) : m_LaunchedKeys.Remove(key);
            if (changed)
                Save();
        }

        public bool IsCmdLaunched(string key)
        {
            return key != null && m_LaunchedKeys.Contains(key);
        }

        /// <summary>Involves one more command (added by the host at run time); a launched state saved for it is kept.</summary>
        public void AddCmdStates(string cmdId)
        {
            if (cmdId != null)
                m_KnownKeys.Add(cmdId);
        }

        /// <summary>Forgets every launched command, so that all the marks show again.</summary>
        public void Clear()
        {
            if (m_LaunchedKeys.Count == 0)
                return;
            m_LaunchedKeys.Clear();
            Save();
        }

        private void Load(string filePath, IEnumerable<string> cmdKeys)
        {
            m_FilePath = filePath;
            m_KnownKeys.Clear();
            m_LaunchedKeys.Clear();
            m_KnownKeys.UnionWith((cmdKeys ?? Enumerable.Empty<string>()).Where(k => k != null));
            if (m_FilePath == null || !File.Exists(m_FilePath))
                return;
            try
            {
                m_LaunchedKeys.UnionWith(File.ReadAllLines(m_FilePath, Encoding.UTF8).Select(l => l.Trim()).Where(l => l.Length > 0));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                AssertUtil.WriteLine("HighlightNewCmdStates: cannot read " + m_FilePath + ": " + e.Message);
            }
        }

        private void Save()
        {
            if (m_FilePath == null)
                return;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
                File.WriteAllLines(m_FilePath, m_LaunchedKeys.OrderBy(k => k, StringComparer.Ordinal), new UTF8Encoding(false));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                AssertUtil.WriteLine("HighlightNewCmdStates: cannot write " + m_FilePath + ": " + e.Message);
            }
        }
    }
}
