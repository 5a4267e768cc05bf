/*
 * Tests the character store scene: moving through the carousel by swipe and tap, the panel each
 * character shows, buying a character with purchases either unpaid or paid through the billing
 * test switch, and keeping bought characters owned across a restart. The index counts from 0 at
 * the selected character, and each left swipe moves it one up. Tests begin at the menu and reach
 * the store through EnterStore.
 */
using TabTale;
using Unibill;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StoreTests : MenuGameTest
    {
        private static CharacterSelectSystem Store
        {
            get { return CharacterSelectSystem.Core; }
        }

        private static UICharacterSelectionHolder Panel
        {
            get { return CharacterSelectSystem.Core.UIScript; }
        }

        /// <summary>Taps the carousel character that many places right of the selected one.</summary>
        private void TapCharacter(int placesRight)
        {
            // The tap lands at x = 540 + 133 × placesRight and y = 856; placesRight 3 taps x 939,
            // and placesRight -4 taps x 8. Then 0.6 s pass before anything is checked.
            game.Tap(540f + 133f * placesRight, 856f);
            game.Wait(0.6f);
        }

        private void EnterStore()
        {
            // Pressing shop must load the ChoseCharacter scene; back returns to the Level scene.
            game.Wait(0.6f);
            Press("shop");
            Assert.Equal("ChoseCharacter", Application.loadedLevelName);
        }

        [Fact]
        public void CarouselShowsEachCharactersPanelAndRunsWithAnOwnedOne()
        {
            // BearIndy is owned before the store opens, so at its index 1 the run button can start
            // a run with it.
            Own("BearIndy");
            EnterStore();
            Press("back");
            Assert.Equal("Level", Application.loadedLevelName);
            EnterStore();
            Assert.Equal(0, Store.currentCharacterIndex);
            Assert.True(Panel.DefaultHolder.gameObject.activeSelf);

            game.Execute("left");
            game.Execute("left");
            Assert.Equal(2, Store.currentCharacterIndex);
            Assert.True(Panel.HoneyUnlockHolder.gameObject.activeSelf);
            Assert.Equal("800", Panel.HoneyUnlockRequiredSofCurrency.text);
            Assert.False(OnScreen("run"));

            // Taps move relative to the current index: 3 right of index 2 reaches 5, and 4 left of
            // 5 reaches 1.
            TapCharacter(3);
            Assert.Equal(5, Store.currentCharacterIndex);
            Assert.True(Panel.UnlockMysteryHolder.gameObject.activeSelf);
            Assert.False(Panel.DefaultHolder.gameObject.activeSelf);

            TapCharacter(-4);
            Assert.Equal(1, Store.currentCharacterIndex);
            Assert.Equal("Indy Bear", Panel.CharacterNameText.text);
            Assert.Contains("[GA] design BearIndyselected in shop", output.ToString());
            Press("run");
            Assert.Equal("Level", Application.loadedLevelName);
            StartRun();
            Assert.Equal("BearIndyModel(Clone)", PlayerController.instance.playerMesh.name);
        }

        [Fact]
        public void BuyingACharacterAsksTheStoreAndUnpaidItStaysLocked()
        {
            EnterStore();
            game.Execute("left");
            Press("unlock");
            // Without paid purchases, the billing request prints not paid. The character stays
            // unowned and absent from the inventory, and the honey unlock panel stays in view.
            Assert.Equal(1, Printed("[billing] purchase bearrun.bear_indy $1.99: not paid"));
            Assert.False(UnlockCharacterManager.Core.ListOfCharacters[1].owned);
            Assert.Null(Model<InventoryStateModel>().GetItem("BearIndy"));
            Assert.False(Panel.StoreContactHolder.gameObject.activeSelf);
            Assert.True(Panel.HoneyUnlockHolder.gameObject.activeSelf);

            // The carousel still moves after a failed purchase.
            game.Execute("left");
            Assert.Equal(2, Store.currentCharacterIndex);
        }

        [Fact]
        public void PaidCharactersAreOwnedShownAndKeptAcrossARestart()
        {
            // With this switch on, the unlock is paid, and the unlock pop-up opens in place of the
            // locked panel.
            Unibiller.PayPurchasesForTestsOnly = true;
            EnterStore();
            game.Execute("left");
            Press("unlock");
            Assert.True(Panel.UnlockPopUpHolder.gameObject.activeSelf);
            Assert.Equal("Indy Bear", Panel.UnlockPopUpCharacterName.text);
            Press("closepopup");
            Assert.True(OnScreen("run"));

            // From index 1, four places right is index 5.
            TapCharacter(4);
            Assert.Equal(5, Store.currentCharacterIndex);
            Press("unlockmystery");
            Assert.Equal("Flash Bear", Panel.UnlockPopUpCharacterName.text);
            // The newly bought character in the slider carries a notification component.
            Assert.NotNull(Store.CharactersInSlider[5].GetComponent<CharNotification>());
            Press("usenow");
            Assert.Equal("Level", Application.loadedLevelName);
            Assert.Equal("BearFlash", UnlockCharacterManager.Core.CurrentCharacter.GameID);

            // After a restart both bought characters are still owned, and the mystery character
            // now has the Normal type.
            Restart();
            EnterStore();
            Assert.True(UnlockCharacterManager.Core.ListOfCharacters[1].owned);
            Assert.True(UnlockCharacterManager.Core.ListOfCharacters[5].owned);
            Assert.Equal(ECharacterType.Normal, UnlockCharacterManager.Core.ListOfCharacters[5].CharacterType);
        }
    }
}
