// Stand-in for UnityEngine: WWWForm, which builds a url-encoded or multipart form body for WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<string> names = new List<string>();
		readonly List<byte[]> values = new List<byte[]>();
		readonly List<string> fileNames = new List<string>();
		readonly List<string> types = new List<string>();
		readonly string boundary = Guid.NewGuid().ToString("N");
		bool multipart;

		public void AddField(string fieldName, string value)
		{
			Add(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, "text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			multipart = true;
			Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
		}

		void Add(string fieldName, byte[] value, string fileName, string mimeType)
		{
			names.Add(fieldName);
			values.Add(value);
			fileNames.Add(fileName);
			types.Add(mimeType);
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				MemoryStream body = new MemoryStream();
				for (int i = 0; i < names.Count; i++)
				{
					if (multipart)
					{
						StringBuilder part = new StringBuilder();
						part.Append("--").Append(boundary).Append("\r\n");
						part.Append("Content-Type: ").Append(types[i]).Append("\r\n");
						part.Append("Content-Disposition: form-data; name=\"").Append(names[i]).Append('"');
						if (fileNames[i] != null)
						{
							part.Append("; filename=\"").Append(fileNames[i]).Append('"');
						}
						part.Append("\r\n\r\n");
						Write(body, Encoding.UTF8.GetBytes(part.ToString()));
						Write(body, values[i]);
						Write(body, Encoding.UTF8.GetBytes("\r\n"));
					}
					else
					{
						string pair = (i > 0 ? "&" : string.Empty) + WWW.EscapeURL(names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(values[i]));
						Write(body, Encoding.UTF8.GetBytes(pair));
					}
				}
				if (multipart)
				{
					Write(body, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));
				}
				return body.ToArray();
			}
		}

		static void Write(Stream stream, byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
		}
	}
}
