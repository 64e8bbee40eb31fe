// The start: plays Unity's part when the app opens (see README.md). Filled by the start issue.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
