// Stand-in for UnityEngine's WWWForm (the engine is not rebuilt): form fields encoded as a real form post, multipart when binary data is added.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        /// <summary>
        /// A fixed boundary, where Unity generates a random one for each form.
        /// </summary>
        private const string Boundary = "----StandInFormBoundary7MA4YWxk";
        private readonly List<string[]> fields = new List<string[]>();
        private readonly List<object[]> files = new List<object[]>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new[] { fieldName, value ?? string.Empty });
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add(new object[] { fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream" });
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + Boundary
        };

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    List<string> pairs = fields.ConvertAll(f => Uri.EscapeDataString(f[0]) + "=" + Uri.EscapeDataString(f[1]));
                    return Encoding.UTF8.GetBytes(string.Join("&", pairs));
                }
                MemoryStream body = new MemoryStream();
                foreach (string[] f in fields)
                {
                    Write(body, "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f[0] + "\"\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n" + f[1] + "\r\n");
                }
                foreach (object[] f in files)
                {
                    Write(body, "--" + Boundary + "\r\nContent-Disposition: form-data; name=\"" + f[0] + "\"; filename=\"" + f[2] + "\"\r\nContent-Type: " + f[3] + "\r\n\r\n");
                    body.Write((byte[])f[1]);
                    Write(body, "\r\n");
                }
                Write(body, "--" + Boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(MemoryStream s, string text)
        {
            s.Write(Encoding.UTF8.GetBytes(text));
        }
    }
}
