using UnityEngine;

//디펜스에서 boolean Array를 받은 결과값을 넘기기 위해 작성한 데이터 보관용 클래스

internal class CTargetData
{
	public CTargetData () 
	{
		
	}
	
	public CTargetData (TargetEnum[] targetEnumArray, bool[] criticalArray, bool[] blockArray, int[] factorArray)
	{
		this.targetEnumArray = targetEnumArray;
		this.criticalArray = criticalArray;
		this.blockArray = blockArray;
		this.factorArray = factorArray;
	}
	
	// 타격을 받은 유닛의 군
	public TargetEnum[] targetEnumArray { get; set; } 
	
	// 치명타를 받았는지 아닌지의 대한 결과 데이터
	public bool[] criticalArray { get; set; } 
	
	// 차단인지 아닌지에 대한 결과 데이터
	public bool[] blockArray { get; set; }
	
	// 추가 피해인지 아닌지에 대한 결과 데이터
	public int[] factorArray { get; set; }
}
