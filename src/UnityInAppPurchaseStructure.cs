using UnityEngine;
using Packet2;
 
/// <summary>
/// Unity+ IAP 서버의 처리 결과를 받으면 그를 통해 결제 성공 여부를 판단하낟.
/// 필드명 변경시 Unity+ IAP 서버 스크립트를 확인해주세요.
/// </summary>
public class CPayload {
	public string payload {get; set; }
}
 
public class BuySuccess {
	public bool		success {get; set; }
	
	public int item_index {get; set; }
	public int quantity {get; set; }
}
