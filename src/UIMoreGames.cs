/*
 * Opens the more-games link in a new browser tab through JavaScript in the hosting page.
 */
using UnityEngine;

class UIMoreGames : MonoBehaviour {

	void OnClick() {
        Application.ExternalEval("window.open('" + GameFacade.more_games_url + "', '_blank')");
    }

}
