/*
 * Drives the panels of the character selection screen through inspector-assigned references. Each
 * Show or Hide method toggles one holder's GameObject, and each Populate method writes values into
 * the texts or the bar of a holder. The class keeps no state of its own, so the caller decides
 * which holders are visible and in what combination. PopulateMystery is the one method that
 * combines several of these steps.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectionHolder : MonoBehaviour
{
    public Text TopRightScoreText;

    public Text CharacterNameText;

    public Transform DefaultHolder;
    public Text FlavorText;

    public Transform HoneyUnlockHolder;
    public Text HoneyUnlockCurrentSoftCurrency;
    public Text HoneyUnlockRequiredSofCurrency;
    public Image HoneyUnlockBar;
    public Text BtnHoneyUnlockText;

    public Transform ScoreUnlockHolder;
    public Text ScoreUnlockRequired;
    public Text BtnScoreUnlockText;

    public Transform UnlockPopUpHolder;
    public Text UnlockPopUpCharacterName;
    public Text UnlockPopUpFlavorText;

    public Transform UnlockMysteryHolder;
    public Text BTNUnlockMysteryText;

    public Transform StoreContactHolder;
    public Text StoreContactLabel;


    public void ShowDefault()
    {
        DefaultHolder.gameObject.SetActive(true);
    }

    public void HideDefaultHolder()
    {
        DefaultHolder.gameObject.SetActive(false);
    }

    public void PopulateDefaultHolder(string name, string flavor)
    {
        CharacterNameText.text = name;
        FlavorText.text = flavor;
    }

    public void ShowHoneyUnlock()
    {
        HoneyUnlockHolder.gameObject.SetActive(true);
    }

    public void HideHoneyUnlock()
    {
        HoneyUnlockHolder.gameObject.SetActive(false);
    }

    public void PopulateUnlockHoneyHolder(int current, int req)
    {
        HoneyUnlockCurrentSoftCurrency.text = current.ToString();
        HoneyUnlockRequiredSofCurrency.text = req.ToString();

        // Float division gives the share of the requirement already held, clamped to 0..1. Current
        // 30 and req 120 fill a quarter, while current 150 gives 1.25 and the bar stays full.
        // Integer division would show an empty bar for any partial amount, and a positive current
        // over req 0 divides to infinity and clamps to full.
        HoneyUnlockBar.fillAmount = Mathf.Clamp((float)current / (float)req, 0f, 1f);
    }

    public void ShowScoreUnlock()
    {
        ScoreUnlockHolder.gameObject.SetActive(true);
    }

    public void HideScoreUnlock()
    {
        ScoreUnlockHolder.gameObject.SetActive(false);
    }

    public void PopulateUnlockScoreHolder(int req)
    {
        ScoreUnlockRequired.text = req.ToString();
    }

    public void ShowPopUp()
    {
        UnlockPopUpHolder.gameObject.SetActive(true);
    }

    public void HidePopUp()
    {
        UnlockPopUpHolder.gameObject.SetActive(false);
    }

    public void PopulatePopUp(string name, string flavor)
    {
        UnlockPopUpCharacterName.text = name;
        UnlockPopUpFlavorText.text = flavor;
    }

    public void PopulateMystery()
    {
        // Reuses the default holder's name and flavor texts and hides both unlock panels, so no
        // price or progress is shown for this character. The mystery holder itself is made visible
        // separately by ShowMystery.
        CharacterNameText.text = "Mystery Bear";
        FlavorText.text = string.Empty;
        HideHoneyUnlock();
        HideScoreUnlock();
        Debug.Log("Changed");
    }

    public void ShowMystery()
    {
        UnlockMysteryHolder.gameObject.SetActive(true);
    }

    public void HideMystery()
    {
        UnlockMysteryHolder.gameObject.SetActive(false);
    }
}
