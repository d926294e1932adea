/*
 * Extension helpers for effect lists, integer-to-flag conversion and target arrays. The integer
 * conversions treat only positive values as true.
 */
using System.Collections.Generic;
using System;
using Model;

/// <summary>
/// Generic 확장 메서드
/// </summary>
public static class CCustomExtend
{
	/// <summary>
	/// 리스트에서 우선 순위를 검색하고 해당 데이터를 리턴하는 함수
	/// </summary>
	public static List<EffectSetDetailData> FindAllEffects(this List<EffectSetDetailData> effectDataList, int priority)
	{
		// Returns a new list of entries whose priority matches, empty when none do.
		return effectDataList.FindAll(data => data.priority.Equals(priority));
	}
	
	public static bool IntToBool( this int sInt)
	{
		// Zero and negative values map to false; for example 3 gives true and -1 gives false.
		return 0 < sInt;
	}
	
	public static bool[] IntToBool( this int[] arrInt)
	{
		// Returns null, not an empty array, for a null or empty input.
		if (arrInt==null||arrInt.Length<=0) return null;
		bool[] arrResult=new bool[ arrInt.Length];		
		for (int i=0;i < arrInt.Length; i++)
		{
			arrResult[i]=0 < arrInt[i];
		}
		return arrResult;
	}
	
	public static bool Contains(this TargetEnum[] data, TargetEnum targetEnum)
	{
		// Linear scan that stops at the first match; a null array throws when its Length is read.
		for (int i=0; i < data.Length; i++)
			if (data[i].Equals(targetEnum))
				return true;
		
		return false;
	}
	
	public static void SetEffectSetData(this CharacterDataSet characterData, int effectSetIndex, int effectTurn) 
	{
	}
}
