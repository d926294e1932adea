/*
 * Holds one training slot's indices and its saved card, and passes a new card to the building
 * manager only when the slot is empty.
 */
using UnityEngine;

public class TrainingCardSlot : MonoBehaviour {
	private int trainingIndex						= 0;
	private int shopItemIndex						= 0;
	// 수련카드 데이터.
	private Packet2.ItemData itemData				= null;

	private BuildingTrainingManager buildingTrainingManager;
	
	public int TrainingIndex {
		get { return trainingIndex; }
	}

	public int ShopItemIndex {
		get { return shopItemIndex; }
	}

	public void Init(BuildingTrainingManager buildingTrainingManager, int trainingIndex, int shopItemIndex) {
		this.buildingTrainingManager	= buildingTrainingManager;
		this.trainingIndex				= trainingIndex;
		this.shopItemIndex				= shopItemIndex;
	}

	// 저장된 유저 데이터에서 읽는 경우.
	public void SetCardData(Packet2.ItemData data) { itemData = data; }

	public void SetCard(Packet2.ItemData data) {
		// A slot that already holds a card ignores the new one.
		if (null == itemData) {
			buildingTrainingManager.SetTrainee(true, data, trainingIndex);
		}
	}
}
