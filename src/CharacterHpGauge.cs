/*
 * Drives one character's HP gauge widget. It picks a red or blue bar as the slider's foreground,
 * shows buff, debuff and synergy counters, and pops up a skill-name label. SetForces chooses the
 * colour from character data; assigning forcesEnum chooses it from an ally/enemy value and also
 * mirrors the parent horizontally for enemies. SetEffectList and CallSkillText update the counters
 * and label independently of the colour. OnEnable hides the skill label whenever the gauge is
 * enabled.
 */
using UnityEngine;
using System.Collections;

public class CharacterHpGauge : MonoBehaviour {
		
		/// <summary>
		/// Outside the hunter post, red marks a character whose user_index equals the local user's
		/// and blue marks anyone else. Inside it, forces value 1 gives red and any other value
		/// gives blue. Each branch also swaps the slider foreground, so the visible bar is the one
		/// that fills.
		/// </summary>
		public void SetForces (CharacterDataSet dataSet)
		{
			if (ElhazData.enterBuildingEnum != BuildingEnum.HUNTER_POST) 
			{
				if (dataSet.data.user_data.user_index == ElhazData.userDataRenewal.data.user_index) 
				{
					this.redGuage.SetActive (true);
					this.blueGuage.SetActive (false);
					this.hpProgressBar.GetComponent<UISlider>().foreground = this.redGuage.transform;
				} 
				else 
				{
					this.redGuage.SetActive (false);
					this.blueGuage.SetActive (true);
					this.hpProgressBar.GetComponent<UISlider>().foreground = this.blueGuage.transform;
				}
				
			} 
			else 
			{
				if(dataSet.data.forces == 1)
				{
					this.redGuage.SetActive (true);
					this.blueGuage.SetActive (false);
					this.hpProgressBar.GetComponent<UISlider>().foreground = this.redGuage.transform;
				}
				else
				{
					this.redGuage.SetActive (false);
					this.blueGuage.SetActive (true);
					this.hpProgressBar.GetComponent<UISlider>().foreground = this.blueGuage.transform;
				}
			}
		}

		private ForcesEnum forces = ForcesEnum.NONE;
		/// <summary>
		/// ALLY shows red; every other value, NONE included, shows blue. The parent x scale is made
		/// positive before being negated for ENEMY, so repeated sets never double-flip: x = -2
		/// becomes 2 for ALLY and -2 for ENEMY. This needs a non-null transform.parent.
		/// </summary>
		public ForcesEnum forcesEnum
		{
				get {
						return forces;
				}
				set {
						forces = value;
						this.redGuage.SetActive (forces.Equals (ForcesEnum.ALLY));
						this.blueGuage.SetActive (!forces.Equals (ForcesEnum.ALLY));
						this.hpProgressBar.GetComponent<UISlider>().foreground = forces.Equals (ForcesEnum.ALLY) ? redGuage.transform : blueGuage.transform;

						Vector3 parentScale = transform.parent.localScale;
						parentScale.x = Mathf.Abs (parentScale.x);
						if (forces.Equals (ForcesEnum.ENEMY)) {
								parentScale.x *= -1;
						}
						transform.parent.localScale = parentScale;
				}
		}

		
		public GameObject hpProgressBar;
		public UILabel level;
		
		public UIGrid effectList;
		public GameObject buffEffect;
		public UILabel buffEffectCount;
		public GameObject debuffEffect;
		public UILabel debuffEffectCount;
		public GameObject synergyEffect;
		public UILabel synergyEffectCount;
		
		public GameObject redGuage;
		public GameObject blueGuage;
		
		public GameObject skillText;
		public UILabel skillNameText;
		
		/// <summary>
		/// Counts are written as text even when zero, but an icon is shown only for a count above
		/// zero. The grid is repositioned last so hidden icons leave no gaps.
		/// </summary>
		public void SetEffectList(int buffCount, int debuffCount, int synergyCount)
		{
			this.buffEffectCount.text = buffCount.ToString();
			this.debuffEffectCount.text = debuffCount.ToString();
			this.synergyEffectCount.text = synergyCount.ToString();
			
			if(buffCount > 0)
			{
				this.buffEffect.SetActive(true);
			}
			else
			{
				this.buffEffect.SetActive(false);
			}
			
			if(debuffCount > 0)
			{
				this.debuffEffect.SetActive(true);
			}
			else
			{
				this.debuffEffect.SetActive(false);
			}
			
			if(synergyCount > 0)
			{
				this.synergyEffect.SetActive(true);
			}
			else
			{
				this.synergyEffect.SetActive(false);
			}
			
			this.effectList.Reposition();
		}
		
		/// <summary>
		/// Turning the label off and waiting one frame before turning it on again makes Unity run
		/// OnEnable on its components even if it was already showing. The localisation key is "N"
		/// plus the index, e.g. 12 gives "N12".
		/// </summary>
		public IEnumerator CallSkillText(int abilityIndex)
		{
			this.skillText.SetActive(false);
			
			yield return null;
			
			this.skillNameText.text = LocalizeManager.Instance.GetAbilityString("N" + abilityIndex);
			this.skillText.SetActive(true);
			
			AdventureManager.Instance.SetObjectSpeed(this.skillText);
		}
		
		/// <summary>
		/// Hides any skill label left showing from an earlier activation.
		/// </summary>
		private void OnEnable()
		{
			this.skillText.SetActive(false);
		}
}
