using System.IO;

public class LocalFileWriter
{
    private readonly string m_fileName;
	protected readonly StreamWriter m_writer;

	public LocalFileWriter(string i_fileName)
    {
		m_fileName = i_fileName;
		// CreateText truncates any existing file. With AutoFlush set, each line reaches disk as
		// soon as it is written.
		m_writer = System.IO.File.CreateText(m_fileName);
		m_writer.AutoFlush = true;
	}

	~LocalFileWriter()
	{
		Close();
	}

    public virtual void WriteLine(string i_line)
	{
		m_writer.WriteLine(i_line);
	}
	
	public void Close()
	{
		// Null when creating the file threw; the finalizer still calls this.
		if (m_writer != null)
		{
			m_writer.Close();
		}
	}
}
