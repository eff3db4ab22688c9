// Stand-in for UnityEngine's WWW: a real request for an http(s) URL (through
// UnityEngine.Networking.Transfer) or a read of a local file (file:// URL or rooted path); a yield
// instruction that waits until the answer is in. Frames run on a simulated clock, so asking isDone
// of a request still out waits up to one frame step (1/30 s) of real time for its answer.
using System;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private byte[] data = new byte[0];
		private string failure;
		private readonly ManualResetEventSlim answered = new ManualResetEventSlim();

		public WWW(string url)
		{
			this.url = url;
			bool fileUrl = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
			if (!fileUrl && (url.Contains("://") || !Path.IsPathRooted(url)))
			{
				Transfer.Get(url, cancel.Token, (bytes, error) => { data = bytes ?? new byte[0]; failure = error; answered.Set(); });
				return;
			}
			string path = fileUrl ? new Uri(url).LocalPath : url;
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				failure = "Couldn't open file " + path + ": " + e.Message;
			}
			answered.Set();
		}

		public string url { get; private set; }
		public bool isDone { get { return answered.Wait(TimeSpan.FromSeconds(1 / 30f)); } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return answered.IsSet ? failure : null; } }
		public byte[] bytes { get { return answered.IsSet ? data : new byte[0]; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}

		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				tex.LoadImage(bytes);
				return tex;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
		}
	}
}
