/*
 * On press, applies skinId to every listed model and stores it under "skin".
 */
using UnityEngine;

class UIColorButton : MonoBehaviour {
    public UIModel[] uiModels;
    public Material skinMaterial;
    public int skinId;

    public void OnPress()
    {
        foreach (UIModel model in uiModels)
        {
            model.SetSkin(skinId);
        }
        GameFacade.dataStorage.SetInt("skin", skinId);
    }
}
