/*
 * Result holding CompleteData entries, starting empty; GetData returns the first entry whose index
 * matches, or null.
 */
using System.Collections.Generic;

namespace Packet
{
  public class CompleteList : Result
  {
    public CompleteList()
    {
      data = new List<CompleteData>();
    }

    public List<CompleteData> data { get; set; }

    public CompleteData GetData(int index)
    {
      return data.Find(x => x.index.Equals(index));
    }
  }
}
