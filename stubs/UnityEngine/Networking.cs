// Stands in for Unity: UnityEngine.Networking's UnityWebRequest; local files are read, http(s) addresses are answered from the stand-in servers (the pages they make, stubs/WebServers), the network is not reached.
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => Encoding.UTF8.GetString(m_Data);
    }

    public class UnityWebRequest : System.IDisposable
    {
        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => error != null;
        /// <summary>
        /// isHttpError is always false in this stub, and a missing file's 404 is reported through
        /// error and isNetworkError. In Unity, a 404 sets isHttpError and leaves isNetworkError
        /// false.
        /// </summary>
        public bool isHttpError => false;
        public long responseCode { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public AsyncOperation SendWebRequest()
        {
            string path = WWW.LocalPath(url);
            string page = UnityPlayer.WebPage(url);
            if (page != null) { downloadHandler.m_Data = Encoding.UTF8.GetBytes(page); responseCode = 200; }
            else if (path == null) error = "Cannot connect to destination host";
            else if (!File.Exists(path)) { error = "HTTP/1.1 404 Not Found"; responseCode = 404; }
            else { downloadHandler.m_Data = File.ReadAllBytes(path); responseCode = 200; }
            isDone = true;
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }

        public void Dispose() { }
    }
}
