/*
 * Shows or hides every child renderer, including inactive ones, whenever a game starts, based on
 * the selected bonus flags. It subscribes to GameManager's static event in Awake and unsubscribes
 * in OnDestroy.
 */
using UnityEngine;

public class FXBonusDecal : MonoBehaviour
{
	private Renderer[] renderers;
	
	public BonusItems requiredBonus = BonusItems.BonusHoles;
	
	
	void Awake()
	{
		renderers = GetComponentsInChildren<Renderer>(true);
		
		GameManager.OnStartingGameWithBonuses += OnStartingGame;
	}
	
	void OnDestroy()
	{
		GameManager.OnStartingGameWithBonuses -= OnStartingGame;
	}
	
	
	void OnStartingGame(BonusItems selectedBonuses)
	{
		// Every bit of requiredBonus must be set, so if requiredBonus holds two flags and only one
		// is selected, the renderers are hidden.
		bool hasBonus = ( selectedBonuses & requiredBonus ) == requiredBonus;
		
		for( int i = 0; i < renderers.Length; i++ )
		{
			renderers[i].enabled = hasBonus;
		}
	}
}
