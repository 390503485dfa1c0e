public class ForgeTextInfo
{
	public int id = 0;
	public string text;
	
	/// <summary>
	/// Orders null before any instance, then sorts by ascending id.
	/// </summary>
	public static int CompareById(ForgeTextInfo x, ForgeTextInfo y) 
	{
		if (x == null) 
		{
			if (y == null)
				// Both are null, so they're equal.
				return 0;
			
				// Y is greater.
				return -1;
		}
		else 
		{
			// X is greater than null.
			if (y == null)
			{
				return 1;
			}
			else 
			{
				if (x.id < y.id)
				{
					return -1;
				}
				else
				{
					if (x.id == y.id)
						return 0;
					
					return 1;
				}
			}
		}
	}	
}
