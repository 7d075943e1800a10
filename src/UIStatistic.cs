/*
 * Statistics window that only adds two prefab paths, one for team games, to the base window.
 */
using UnityEngine;

class UIStatistic : UIWindow {

    public const string PREFAB_PATH = "UI/UIStatistic";
    public const string TEAM_PREFAB_PATH = "UI/UIStatisticTeam";

    public override void OnWindowShow() {
        base.OnWindowShow();
    }

}
