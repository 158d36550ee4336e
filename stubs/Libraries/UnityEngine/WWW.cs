// Stands in for the Unity engine (UnityEngine), headless: WWW downloads a URL over HTTP(S) with System.Net.Http
// (or posts a WWWForm to it) on a background task; a coroutine can yield it to wait until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient();
		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes;

		/// <summary>Starts the download at once.</summary>
		public WWW(string url)
		{
			Task.Run(() => Download(url, null));
		}

		/// <summary>Posts the form (url-encoded) and starts the download of the answer at once.</summary>
		public WWW(string url, WWWForm form)
		{
			Task.Run(() => Download(url, form));
		}

		async Task Download(string url, WWWForm form)
		{
			try
			{
				Uri uri = new Uri(url);
				Task<HttpResponseMessage> request = form == null
					? s_Client.GetAsync(uri)
					: s_Client.PostAsync(uri, new FormUrlEncodedContent(form.m_Fields));
				using (HttpResponseMessage response = await request.ConfigureAwait(false))
				{
					if (response.IsSuccessStatusCode)
						m_Bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					else
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.Message + " (" + e.InnerException.Message + ")" : e.Message;
			}
			m_Done = true;
		}

		public bool isDone { get { return m_Done; } }

		/// <summary>Null while running and on success; the HTTP status or the failure's message otherwise.</summary>
		public string error { get { return m_Done ? m_Error : null; } }

		/// <summary>The downloaded bytes once done (empty on error).</summary>
		public byte[] bytes { get { return m_Done ? m_Bytes ?? new byte[0] : null; } }

		public string text
		{
			get
			{
				byte[] data = bytes;
				return data == null ? null : new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
			}
		}
	}

	/// <summary>Form fields for a WWW post.</summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}
}
