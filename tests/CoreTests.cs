/*
 * Drives core helpers either directly or on a host started with TestHost.Start, covering the
 * main-menu start, event dispatch, the object pool, map rotation, the window manager and
 * TimeKeeper. Some tests read static game state such as GameFacade.username and
 * PhotonNetwork.playerName, so those tests reset it first. Test objects are built with new
 * GameObject and AddComponent. EngineHost.Frame or host.Wait then lets deferred engine work, such
 * as Object.Destroy, finish before the asserts run.
 */
using System.Collections.Generic;
using System.Threading;
using ExitGames.Client.DemoParticle;
using UnityEngine;
using Xunit;

public class CoreTests
{
    /// <summary>
    /// Logs its GameObject name into the shared list on each event and, when stop is set, clears
    /// canPropagation so no later listener runs.
    /// </summary>
    class Listener : MonoBehaviour, IEventListener
    {
        public List<string> log;
        public bool stop;
        public void OnEvent(eEvent e)
        {
            log.Add(name);
            if (stop) e.canPropagation = false;
        }
    }

    /// <summary>
    /// Each listener gets its own named GameObject so the shared log shows which one ran and in
    /// what order.
    /// </summary>
    static Listener NewListener(string name, List<string> log)
    {
        Listener l = new GameObject(name).AddComponent<Listener>();
        l.log = log;
        return l;
    }

    [Fact]
    public void MenuStartOpensConnectingWindowAndNamesTheGuest()
    {
        // Both names are cleared so the asserts show that the menu start assigns a guest name, not
        // one left over from another test.
        GameFacade.username = null;
        PhotonNetwork.playerName = "";
        HostConsole host = TestHost.Start("mainmenu");

        Assert.Contains("Check connection..", host.Execute("screen"));
        Assert.NotNull(Object.FindObjectOfType(typeof(UIConnectingWindow)));
        Assert.False(string.IsNullOrEmpty(GameFacade.username));
        Assert.Equal(GameFacade.username, PhotonNetwork.playerName);
    }

    [Fact]
    public void EventsReachEachListenerOnceUntilOneStopsThem()
    {
        TestHost.Start(null);
        List<string> log = new List<string>();
        EventController events = new EventController();
        // a is subscribed twice, but the expected log has a single "a", so a repeated subscription
        // must yield one call.
        Listener a = NewListener("a", log), gone = NewListener("gone", log), b = NewListener("b", log), c = NewListener("c", log);
        foreach (Listener l in new[] { a, a, gone, b, c }) events.Subscribe(eEventType.EVENT_PLAYER_JUMP, l);
        // Object.Destroy is applied at the end of a frame, so a frame runs before dispatch, and
        // the destroyed listener is then skipped.
        Object.Destroy(gone);
        EngineHost.Frame(0.03f);
        b.stop = true;

        // In the first jump, a logs, gone is skipped, and b logs and stops the event, so c never
        // runs. EVENT_EXPLODE has no subscribers. After a is removed, the second jump reaches b,
        // which stops it again, giving a, b, b.
        events.DispatchEvent(new eEvent(eEventType.EVENT_PLAYER_JUMP));
        events.DispatchEvent(new eEvent(eEventType.EVENT_EXPLODE));
        events.UnsubscribeAll(a);
        events.DispatchEvent(new eEvent(eEventType.EVENT_PLAYER_JUMP));

        Assert.Equal(new[] { "a", "b", "b" }, log);
    }

    [Fact]
    public void PoolGrowsPastCapacityAndHandsOutReleasedItemsAgain()
    {
        TestHost.Start(null);
        Transform parent = new GameObject("pool").transform;
        // With a capacity of 2, the third Fetch has to create a new item, and it goes under the
        // same parent, so childCount becomes 3.
        FastPool pool = new FastPool(2, new GameObject("item"), parent);
        GameObject a = pool.Fetch(), b = pool.Fetch(), c = pool.Fetch();
        Assert.Equal((parent, 3), (c.transform.parent, parent.childCount));

        pool.Release(a);
        pool.Release(c);
        // Released items come back last-released first: c was released after a, so c is fetched
        // first.
        Assert.Equal(new[] { c, a }, new[] { pool.Fetch(), pool.Fetch() });
        // b is still out and a and c were just taken, so this fetch must produce a fresh item.
        Assert.DoesNotContain(pool.Fetch(), new[] { a, b, c });
    }

    [Fact]
    public void NextMapWrapsAround()
    {
        Assert.Equal("map_dm3", GameFacade.GetNextMap("map_dm2"));
        // map_dm4 is the last map and wraps back to map_dm2.
        Assert.Equal("map_dm2", GameFacade.GetNextMap("map_dm4"));
    }

    [Fact]
    public void WindowManagerHidesShowsAndClosesTheCurrentWindow()
    {
        HostConsole host = TestHost.Start(null);
        EngineHost.RegisterScene("empty", () => { });
        WindowManager windows = new GameObject("WindowManager").AddComponent<WindowManager>();
        windows.ShowWindow("UI/UIConnectingWindow", true);
        UIConnectingWindow connecting = (UIConnectingWindow)Object.FindObjectOfType(typeof(UIConnectingWindow));
        GameObject window = connecting.gameObject;

        // Hiding keeps the window's GameObject active and hides only its contents, such as
        // stateLabel. Showing brings stateLabel back while reconnectButton stays inactive.
        windows.HideCurrentWindow();
        Assert.False(windows.IsWindowShowed());
        Assert.True(window.activeSelf);
        Assert.False(connecting.stateLabel.gameObject.activeSelf);
        windows.ShowCurrentWindow();
        Assert.True(windows.IsWindowShowed());
        Assert.True(connecting.stateLabel.gameObject.activeSelf);
        Assert.False(connecting.reconnectButton.gameObject.activeSelf);

        windows.CloseCurrentWindow(false);
        // Destruction is deferred, so the wait comes before the check. Unity's == reports a
        // destroyed object as null.
        host.Wait(0.05f);
        Assert.False(windows.IsWindowShowed());
        Assert.True(window == null);

        // The manager survives the scene load, but the window shown before loading "empty" no
        // longer counts as shown afterwards.
        GameObject.DontDestroyOnLoad(windows.gameObject);
        windows.ShowWindow("UI/UIConnectingWindow", true);
        Application.LoadLevel("empty");
        host.Wait(0.05f);
        Assert.False(windows.IsWindowShowed());
    }

    [Fact]
    public void TimeKeeperFiresAfterItsIntervalOrWhenForcedButNeverWhileDisabled()
    {
        // The test relies on the 80 ms sleep below passing this interval of 50.
        TimeKeeper keeper = new TimeKeeper(50);
        Assert.False(keeper.ShouldExecute);
        // Setting ShouldExecute forces a true result before the interval has passed.
        keeper.ShouldExecute = true;
        Assert.True(keeper.ShouldExecute);
        // Disabling wins over the forced flag.
        keeper.IsEnabled = false;
        Assert.False(keeper.ShouldExecute);

        keeper.IsEnabled = true;
        // Reset clears the forced flag and restarts timing, so the result is false until the
        // sleep.
        keeper.Reset();
        Assert.False(keeper.ShouldExecute);
        Thread.Sleep(80);
        Assert.True(keeper.ShouldExecute);
    }
}
