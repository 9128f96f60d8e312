/// <summary>
/// One entry of an asset manifest: a bundle's name, its version (0 means unversioned) and its
/// download sizes in bytes at normal and low quality.
/// </summary>
public class FFBundleInfo
{
	public string m_bundleName;
	public int m_version;
	public long m_size;
	public long m_sizeLow;
}
