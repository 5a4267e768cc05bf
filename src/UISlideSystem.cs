/*
 * Slides HUD panels between inactive and active anchor transforms and runs the pause countdown.
 * Activate and Reverse set an element's target and speed and queue it. LateUpdate moves each
 * queued element with unscaled time, drops it on arrival and hides it if it went to its inactive
 * anchor. Deactivate snaps and hides at once. uiUpdateDelegate switches between an idle no-op and
 * CountDown, which ends by resuming the game. Grouped methods drive the HUD, revive and busted
 * layouts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TabTale;

[Serializable]
public class UISlideElement
{
	public Transform inactivePosition;
	public Transform activePosition;
	/// <summary>
	/// Runtime state written by Activate and Reverse: the anchor currently being moved to.
	/// </summary>
	public Transform targetPosition;
	public Transform slideElement;
	/// <summary>
	/// Used as MoveTowards' step per second of unscaled time, in world units.
	/// </summary>
	public float activateSpeed;
	public float deactivateSpeed;
	public float currentSpeed;
}
public delegate void UIUpdateDelegate();

public class UISlideSystem : MonoBehaviour {
	public UISlideElement softCurrencyPanel = new UISlideElement();
	public UISlideElement revivePanel = new UISlideElement();
	public UISlideElement pauseButton = new UISlideElement();
	public UISlideElement rushPowerupBar = new UISlideElement();
	public UISlideElement hardCurrencyPanel = new UISlideElement();
	public UISlideElement unlockBanner = new UISlideElement();
	
	[Header("CountDown")]
	public float currentCountDownTimer = 0.0f;
	public int lastValue = 0;
	/// <summary>
	/// Elements still moving. LateUpdate removes each one when it reaches its target.
	/// </summary>
	public List<UISlideElement> activeElements;
	public UIUpdateDelegate uiUpdateDelegate;
	public Text countDownText;
	public float counterGrowSpeed;
	
	void Awake()
	{
		GameManager.gameManager._uISlideSystem = this;
		// LateUpdate calls the delegate without a null check, so it must be set here before the
		// first frame.
		uiUpdateDelegate = IdleUpdate;
		
	}
	
	public void Activate(UISlideElement element)
	{
		element.slideElement.gameObject.SetActive(true);
		// Vector3 comparison is approximate. An element already at its active anchor is only made
		// visible and is not queued.
		if(element.slideElement.position != element.activePosition.position)
		{
			element.targetPosition = element.activePosition;
			element.currentSpeed = element.activateSpeed;
			// The Contains check keeps an element that is already moving from being added twice;
			// it just gets the new target and speed.
			if(!activeElements.Contains(element))
			{
				activeElements.Add(element);
			}
		}
		
	}
	
	/// <summary>
	/// Does not hide the object itself; LateUpdate hides it on arrival. An element already at its
	/// inactive anchor is left exactly as it is.
	/// </summary>
	public void Reverse(UISlideElement element)
	{
		if(element.slideElement.position != element.inactivePosition.position)
		{
			element.targetPosition = element.inactivePosition;
			element.currentSpeed = element.deactivateSpeed;
			if(!activeElements.Contains(element))
			{
				activeElements.Add(element);
			}
		}
	}
	
	public void Deactivate(UISlideElement element)
	{
		
		// Removed from the queue first so LateUpdate cannot move it away from the snapped
		// position.
		activeElements.Remove(element);
		element.slideElement.position = element.inactivePosition.position;
		element.slideElement.gameObject.SetActive(false);
	}
	
	public void IdleUpdate()
	{
			
	}
	
	public void StartCountDown()
	{
		if(countDownText == null)
		{
			countDownText = GameManager.userInterface.countDownTxt;
		}
		currentCountDownTimer = GameManager.gameConfig.pauseCountDownDuration;
		// Truncates, so a duration of 2.5 first shows "2".
		lastValue = (int)currentCountDownTimer;
		countDownText.text = lastValue.ToString();
		countDownText.transform.localScale = Vector3.one * 0.05f;
		GameManager.userInterface.countDownScreen.SetActive(true);
		uiUpdateDelegate = CountDown;
	}
	public void EndCountDown()
	{
		uiUpdateDelegate = IdleUpdate;
		GameManager.userInterface.countDownScreen.SetActive(false);
		GameManager.userInterface.ResumeGame();
	}
	
	void CountDown()
	{
		// Rounds up before the decrement. With a duration of 3, "2" appears once the timer reaches
		// 2.0, after 0.5 s real time. "0" is never shown because the end check follows the
		// decrement.
		int currentTimeCeil = (int)Mathf.Ceil(currentCountDownTimer);
		// Unscaled time keeps the countdown and the grow effect running whatever Time.timeScale
		// is.
		float growRate = counterGrowSpeed * Time.unscaledDeltaTime;
		if(currentTimeCeil < lastValue)
		{
			lastValue = currentTimeCeil;
			countDownText.text = currentTimeCeil.ToString();
			// Each new digit restarts at scale 0.05 and then grows by counterGrowSpeed per second.
			countDownText.transform.localScale = Vector3.one * 0.05f;
		}
		currentCountDownTimer -= Time.unscaledDeltaTime * 2.0f;
		countDownText.transform.localScale += Vector3.one * growRate;
		if(currentCountDownTimer <= 0.0f)
		{
			EndCountDown();
		}
	}
	
	void LateUpdate () 
	{
		
		uiUpdateDelegate();
		
		if(activeElements.Count != 0)
		{
			// Loops backwards so RemoveAt does not skip the next element.
			for(int i = activeElements.Count-1 ; i >= 0 ; i--)
			{
				activeElements[i].slideElement.position = Vector3.MoveTowards(activeElements[i].slideElement.position,activeElements[i].targetPosition.position,activeElements[i].currentSpeed * Time.unscaledDeltaTime);
				if(activeElements[i].slideElement.position == activeElements[i].targetPosition.position)
				{
					// Compares anchor references: only an element that travelled to its inactive
					// anchor is hidden.
					if(activeElements[i].targetPosition == activeElements[i].inactivePosition)
					{
						activeElements[i].slideElement.gameObject.SetActive(false);
					}
					
					activeElements.RemoveAt(i);
					
				}
			}
		}
	}
	
	public void PlayHUDActivate()
	{
		Activate(softCurrencyPanel);
		
		Activate(rushPowerupBar);
		
		Activate(pauseButton);
	}
	
	/// <summary>
	/// The soft currency panel is not reversed here and stays in place.
	/// </summary>
	public void PlayHUDDeactivate()
	{
		Reverse(rushPowerupBar);
		
		Reverse(pauseButton);
	}

	public void HardCurrencyPanelDeactivate()
	{
		Reverse (hardCurrencyPanel);
	}
	
	/// <summary>
	/// Slides in the revive layout, marks the game as paused and turns on the revive cooldown. It
	/// also shows the player's hard currency next to the amount the revive requires.
	/// </summary>
	public void RevivePanelActivate()
	{
		Activate(revivePanel);
		Activate(hardCurrencyPanel);
		Activate(unlockBanner);
		Activate(softCurrencyPanel);
		GameManager.userInterface.revivebutton.interactable = true;
		GameManager.userInterface.backgroundScreen.SetActive(true);	
		if(GameManager.userInterface.dontShowBanner == true)
		{
			GameManager.userInterface.BanerToUnlock.SetActive(false);
		}
		else 
		{
			GameManager.userInterface.BanerToUnlock.SetActive(true);
		}
		GameManager.userInterface.isGamePased = true;
		GameManager.deathManager.shouldCooldown = true;
		GameManager.userInterface.heartsHudTxt.transform.parent.gameObject.SetActive(true);
		GameManager.userInterface.heartsHudTxt.text = GameManager.gameStats.matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency).ToString();
		GameManager.userInterface.heartsNeded.text = GameManager.gameStats.hardCurrencyRequirement.ToString();
	}
	
	public void DeactivateAll()
	{
		Deactivate(softCurrencyPanel);
		Deactivate(revivePanel);
		Deactivate(pauseButton);
		Deactivate(rushPowerupBar);
		Deactivate(hardCurrencyPanel);
		Deactivate(unlockBanner);
	}

	/// <summary>
	/// Unlike DeactivateAll, this leaves the soft and hard currency panels in place.
	/// </summary>
	public void DeactivateOnBusted()
	{
		Deactivate (revivePanel);
		Deactivate(pauseButton);
		Deactivate(rushPowerupBar);
		Deactivate(unlockBanner);
	}
	
	/// <summary>
	/// Slides out the revive elements but leaves the soft currency panel in.
	/// </summary>
	public void RevivePanelDeactivate()
	{
		Reverse(revivePanel);
		Reverse(hardCurrencyPanel);
		Reverse(unlockBanner);
		GameManager.userInterface.heartsHudTxt.transform.parent.gameObject.SetActive(false);
		GameManager.userInterface.heartsHudTxt.text = GameManager.gameStats.matchStateModel.currencyStateModel.GetCurrencyAmount(Currency.hardCurrency).ToString();
	}
}
