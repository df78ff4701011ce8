/*
 * Writes each line encrypted and Base64-encoded through Crypter. Base64 holds no line breaks, so
 * each input line stays one file line, which a reader given the same key and IV can decrypt.
 */
using System.IO;
using System.Security.Cryptography;

using Assets.Script.Framework.Util.File;

using UnityEngine;

namespace Assets.Script.Framework.Util.File
{
	public class EncryptedLocalWriter : LocalFileWriter
	{
        private readonly Crypter _crypter;

		public EncryptedLocalWriter(string i_fileName, string i_key, byte[] i_iv) : base(i_fileName)
		{
            _crypter = new Crypter(i_key, i_iv);
		}

		public override void WriteLine(string i_line)
		{
			m_writer.WriteLine(_crypter.encrypt(i_line));
		}
	}
}
