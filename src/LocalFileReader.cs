/*
 * Opens a text file for sequential reading. A missing file is first created empty, so opening a
 * file that does not exist yet succeeds. Both read methods return null once the end is reached,
 * and the finalizer closes the stream.
 */
using System.IO;
using UnityEngine;

public class LocalFileReader
{
	private readonly string m_fileName;
	protected readonly StreamReader m_reader;

	public LocalFileReader(string i_fileName)
	{
		m_fileName = i_fileName;
		if (!System.IO.File.Exists(m_fileName))
		{
			System.IO.File.CreateText(m_fileName).Close();
		}

		m_reader = System.IO.File.OpenText(m_fileName);
	}

	~LocalFileReader()
	{
		Close();
	}

	public virtual string ReadLine()
	{
		if (!m_reader.EndOfStream)
		{
			return m_reader.ReadLine();
		}

		return null;
	}

	public virtual string ReadToEnd()
	{
		if (!m_reader.EndOfStream)
		{
			return m_reader.ReadToEnd();
		}

		return null;
	}

	public void Close()
	{
		// Null when opening the file threw; the finalizer still calls this.
		if (m_reader != null)
		{
			m_reader.Close();
		}
	}
}
