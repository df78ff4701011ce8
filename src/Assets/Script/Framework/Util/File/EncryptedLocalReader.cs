/*
 * Reads a file line by line like its base reader but decrypts each line with Crypter, matching
 * files that EncryptedLocalWriter writes one encrypted line per entry. At end of file it returns
 * null without decrypting.
 */
using System.IO;
using System.Security.Cryptography;

using Assets.Script.Framework.Util.File;

namespace Assets.Script.Framework.Util.File
{
    public class EncryptedLocalReader : LocalFileReader
    {
        private Crypter _crypter;

        public EncryptedLocalReader(string i_fileName, string i_key, byte[] i_iv) : base(i_fileName)
        {
            _crypter = new Crypter(i_key, i_iv);
        }

        public override string ReadLine()
        {
            if (!m_reader.EndOfStream)
            {   
                return _crypter.decrypt(m_reader.ReadLine());
            }

            return null;
        }
    }
}
