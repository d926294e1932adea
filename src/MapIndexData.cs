/*
 * Holds a map index with the indexes before and after it, set by the constructor.
 */
using Module;
using UnityEngine;
using Packet2;

public class MapIndexData
{
  public int pre = 0;
  public int thisIndex = 0;
  public int next = 0;

  public MapIndexData(int thisIndex, int pre, int next)
  {
    this.thisIndex = thisIndex;
    this.pre = pre;
    this.next = next;
  }
}
