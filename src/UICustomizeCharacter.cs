/*
 * Character customization window. Show reads the saved model and skin, applies the skin through
 * the matching colour button and hides the other models. The arrow buttons cycle modelId with
 * wrap-around, and OnModelChange shows only the current model and hides Choose for models that are
 * not available. Choose saves the model only if it is available, and both Choose and Cancel return
 * to the match window. The PayVault handlers load two item keys from BigDB and show the window on
 * success.
 */
using PlayerIOClient;
using System;
using UnityEngine;
class UICustomizeCharacter : UIWindow {

    public const string PREFAB_PATH = "UI/UICustomizeCharacter";
    public UIColorButton[] colorButtons;
    public UIButton chooseButton;
    
    private int modelId = 0;

    public GameObject[] models;

    /// <summary>
    /// Needs modelId within the range of models, which the arrow buttons keep.
    /// </summary>
    public UIModel currentModel
    {
        get{
            return models[modelId].GetComponent<UIModel>();
        }
    }

    public void OnGetItemPrice(DatabaseObject[] data)
    {
        Show();
    }

    public void OnPayVaultRefreshed()
    {
        GameFacade.pioClient.BigDB.LoadKeys("PayVaultItems", new string[]{"GirlModel1", "GrenadePack"}, OnGetItemPrice, OnPayVaultError);
    }

    public void OnPayVaultError(PlayerIOError e)
    {
        GameFacade.dialogManager.ShowMessage(e.Message);
        GameFacade.windowManager.ShowWindow("UI/UIMatch", false);
        GameFacade.dialogManager.HideStatus();
    }

    public void Show()
    {
        modelId = GameFacade.dataStorage.GetInt("model", 0);
        // A random skin from 0 to 6 is picked when none is stored and saved at once, so it stays
        // the same next time.
        int skinId = GameFacade.dataStorage.GetInt("skin", UnityEngine.Random.Range(0,7));
        GameFacade.dataStorage.SetInt("skin", skinId);

        for (int i = 0; i < colorButtons.Length; i++)
        {
            if (colorButtons[i].skinId == skinId)
            {
                colorButtons[i].OnPress();
            }
        }
        for (int i = 0; i < models.Length; i++)
        {
            if (modelId != i)
            {
                models[i].gameObject.SetActive(false);
            }
        }
    }

    public override void OnWindowShow()
    {
        base.OnWindowShow();
        Show();
    }

    public void Update()
    {
    }

    public void OnChoose()
    {
        // An unavailable model is not saved, but the window still closes.
        if (currentModel.isAvailable)
        {
            GameFacade.dataStorage.SetInt("model", modelId);
        }
        ReturnBack();
    }

    public void OnPreviousButton()
    {
        // Wraps around, e.g. with 3 models, 0 goes to 2.
        modelId--;
        if (modelId < 0)
        {
            modelId = models.Length-1;
        }
        OnModelChange();
    }

    public void OnCancel()
    {
        ReturnBack();
    }

    public void OnNextButton()
    {
        modelId++;
        if (modelId >= models.Length)
        {
            modelId = 0;
        }
        OnModelChange();
    }

    public void ReturnBack()
    {
        GameFacade.windowManager.ShowWindow("UI/UIMatch", false);
    }

    public void OnModelChange()
    {
        for (int i = 0; i < models.Length; i++)
        {
            if (modelId != i)
            {
                models[i].gameObject.SetActive(false);
            }
            else
            {
                models[i].gameObject.SetActive(true);
            }
        }
        if (!currentModel.isAvailable)
        {
            NGUITools.SetActive(chooseButton.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(chooseButton.gameObject, true);
        }
    }
}
