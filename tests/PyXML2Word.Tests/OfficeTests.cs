using System;
using System.IO;
using Xunit;

namespace PyXML2Word.Tests
{
    /// <summary>
    /// What the Word and Writer tests share: a session started as Program.Main starts it, a folder of
    /// their own, and the office program's windows closed after each test.
    /// </summary>
    public abstract class OfficeTests : IDisposable
    {
        protected readonly string folder = Path.Combine(Path.GetTempPath(), "pyxml2word-" + Guid.NewGuid());
        private readonly string windows;

        protected OfficeTests(string windows)
        {
            this.windows = windows;
        }

        public void Dispose()
        {
            Dialogs.CloseWindows(windows);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        protected static CommonClass Start(params string[] args)
        {
            CommonClass p = new CommonClass();
            Assert.True(p.DoInitialStuffAndThenContinue(args));
            return p;
        }

        /// <summary>A saved document as the office program's window shows it.</summary>
        protected static string View(string document)
        {
            return OfficeDocument.Document.Load(document).View.Replace("\r\n", "\n");
        }
    }
}
