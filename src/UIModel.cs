/*
 * Character preview entry. A model whose item name is set but not owned stops rotating, keeps its
 * unlock object shown, and stays unavailable. SetSkin swaps the main material.
 */
using UnityEngine;

class UIModel : MonoBehaviour {

	public Renderer mainRenderer;
	public Material[] skins;

    public bool isAvailable = false;

    public GameObject unlock;

    public string itemName = string.Empty;

    public void Awake() {
        if (!string.IsNullOrEmpty(itemName) && !GameFacade.playerIOManager.HasItem(itemName)) {
            GetComponent<Rotate360>().enabled = false;
            return;
        }

        if (unlock != null) {
            unlock.SetActive(false);
        }

        isAvailable = true;
    }

    public void OnUnlock() {
    }

	public void SetSkin(int skinId) {
		// Renderer.materials returns a copy, so the array is edited and assigned back. skinId must
		// be a valid index into skins.
		Material[] materials = mainRenderer.materials;
		materials[0] = skins[skinId];
		mainRenderer.materials = materials;
	}
}
