/*
 * Builds small scenes by hand: objects stay inactive while their fields are wired, through public
 * fields or TestScene's SetField, then are activated so the components start with everything in
 * place. Label and ButtonUnder create children carrying a TextMesh Pro text with its proxy, or an
 * image with a button. The tests drive frames with Host.Frame and Host.Run or invoke events
 * directly, then read back active flags, label text and colours; the FCWWW test also serves real
 * HTTP on a background thread and spins frames until both requests answer.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;

// Jobs of game components that run on the engine stand-in's UI, particles, networking and Android parts.
public class UnityUiTests
{

    // A label as the scene builds it: a TextMesh Pro text with the proxy the game writes through.
    static TextBoxProxy Label(string name, Transform parent)
    {
        var go = new GameObject(name);
        // false keeps the new object's local position, rotation and scale as given under the
        // parent instead of preserving its world placement.
        go.transform.SetParent(parent, false);
        go.AddComponent<TextMeshProUGUI>();
        return go.AddComponent<TextBoxProxy>();
    }

    static Button ButtonUnder(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    [Fact]
    public void HourlyBonusPopupShowsItsSlotAndAClickRunsTheCallbackAndHidesIt()
    {
        Host.Reset();
        var popupObject = new GameObject("HourlyBonusPopup");
        popupObject.SetActive(false);
        var popup = popupObject.AddComponent<HourlyBonusPopup>();
        Transform root = popupObject.transform;
        // The panel, the arrow and the three panel roots stay at the scene root; only buttons and
        // labels hang under the popup.
        SetField(popup, "_mainPanel", new GameObject("Panel").AddComponent<RectTransform>());
        SetField(popup, "_arrow", new GameObject("Arrow").AddComponent<RectTransform>());
        SetField(popup, "_hideButton", ButtonUnder("Hide", root));
        var start = new HourlyBonusPopup.StartPanel { _root = new GameObject("Start"), _hours = Label("Hours", root), _startButton = ButtonUnder("StartButton", root) };
        var locked = new HourlyBonusPopup.LockedPanel { _root = new GameObject("Locked"), _gems = Label("LockedGems", root), _button = ButtonUnder("Unlock", root) };
        var running = new HourlyBonusPopup.RunningPanel { _root = new GameObject("Running"), _gems = Label("RunningGems", root), _button = ButtonUnder("Skip", root) };
        SetField(popup, "_startPanel", start);
        SetField(popup, "_lockedPanel", locked);
        SetField(popup, "_runningPanel", running);
        var chestView = new QuestChestInfo.View { _coins = Label("ChestCoins", root), _gems = Label("ChestGems", root) };
        SetField(popup, "_chestView", chestView);
        popupObject.SetActive(true);

        bool started = false;
        // Slot id 1 and one tab-separated row; its 1,000 and 25 are what the coin and gem labels
        // must show.
        var chest = QuestChestInfo.Parse("Silver\t4\t10\t5\t1,000\t25\t3", 1);
        popup.Fill(HourlyBonusPopup.View.Start,
            new HourlyBonusPopup.StartViewParams { _time = "4", _clickCb = () => started = true },
            new HourlyBonusPopup.CommonViewParams { _chestInfo = chest, _slotId = 1 });
        // One frame after Fill picks the Start view, only the start panel is on and the hours
        // label shows _time with an H suffix, 4 becoming 4H.
        Host.Frame();

        Assert.True(start._root.activeSelf);
        Assert.False(locked._root.activeSelf);
        Assert.False(running._root.activeSelf);
        Assert.Equal("4H", start._hours.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("1,000", chestView._coins.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("25", chestView._gems.GetComponent<TextMeshProUGUI>().text);

        // The start button of the slot: its callback runs, then the popup hides.
        start._startButton.onClick.Invoke();
        // No frame runs after the invoke, so both the callback and the hide happen inside it.
        Assert.True(started);
        Assert.False(popupObject.activeSelf);
    }
    [Fact]
    public void DiagnosticsOverlayShowsParticleTotalsAndTheWorstOffenderOverTheLimit()
    {
        Host.Reset();
        // As the scene holds it: an inactive overlay whose fields point at its two labels.
        var overlay = new GameObject("Diagnostics");
        overlay.SetActive(false);
        var diagnostics = overlay.AddComponent<FCDiagnostics>();
        diagnostics._particleInfo = new GameObject("ParticleInfo").AddComponent<Text>();
        diagnostics._memoryInfo = new GameObject("MemoryInfo").AddComponent<Text>();
        // A limit of 20 against 35 particles in all makes the overlay name the system with most,
        // Coins with 30, and colour the text red.
        diagnostics._particleLimit = 20;
        diagnostics._particleInfo.transform.SetParent(overlay.transform, false);
        diagnostics._memoryInfo.transform.SetParent(overlay.transform, false);
        overlay.SetActive(true);

        var coins = new GameObject("Coins").AddComponent<ParticleSystem>();
        var sparks = new GameObject("Sparks").AddComponent<ParticleSystem>();
        // A two-second lifetime keeps the particles alive at the one-second check and gone after
        // two more.
        coins.startLifetime = 2f;
        sparks.startLifetime = 2f;
        coins.Emit(30);
        sparks.Emit(5);

        // The overlay refreshes on every 30th frame: one second at 30 frames a second.
        Host.Run(1f);
        Assert.Equal("Total particles: 35\nWorst offender: Coins\n   with: 30\n", diagnostics._particleInfo.text);
        Assert.Equal(Color.red, diagnostics._particleInfo.color);
        // No device answers the memory query: the Android bridge leaves both figures at 0.
        Assert.Equal(string.Format("Memory (mb): {0:N2} / {1:N2}", 0f, 0f), diagnostics._memoryInfo.text);

        // Once the particles have lived out their lifetime the total drops under the limit.
        Host.Run(2f);
        // Under the limit only the total line is written and the colour returns to white.
        Assert.Equal("Total particles: 0\n", diagnostics._particleInfo.text);
        Assert.Equal(Color.white, diagnostics._particleInfo.color);
    }

    [Fact]
    public void ToggleShowsAndHidesItsObjectOnEachChange()
    {
        Host.Reset();
        var panel = new GameObject("Panel");
        var toggleObject = new GameObject("Toggle");
        toggleObject.SetActive(false);
        var helper = toggleObject.AddComponent<ToggleButtonHelper>();
        helper._onObject = panel;
        toggleObject.SetActive(true);

        // The test never adds a Toggle, so the one read back must come with ToggleButtonHelper;
        // the panel follows isOn with no frame in between.
        var toggle = toggleObject.GetComponent<Toggle>();
        toggle.isOn = true;
        Assert.True(panel.activeSelf);

        toggle.isOn = false;
        Assert.False(panel.activeSelf);
    }

    // The object a caller starts FCWWW's coroutine on.
    class Caller : MonoBehaviour
    {
    }

    [Fact]
    public void FormPostedThroughFcwwwReachesTheServerAndItsAnswerComesBack()
    {
        Host.Reset();
        // A server on this machine that answers a post to /score with what it received, and 404 elsewhere.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // Requests are answered one at a time until the listener stops; an HttpListenerException
        // from the pending GetContext then ends the thread quietly.
        var serving = new Thread(() =>
        {
            try
            {
                while (server.IsListening)
                {
                    var context = server.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/score" ? 200 : 404;
                    // The reply echoes method, content type and body, so one string checks all
                    // three.
                    byte[] answer = System.Text.Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + context.Request.ContentType + " " + body);
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
            }
        });
        serving.Start();
        try
        {
            var caller = new GameObject("Caller").AddComponent<Caller>();
            var form = new WWWForm();
            form.AddField("name", "Lucky Joe");
            form.AddField("score", 1200);
            var posted = new FCWWW.FCWWWResult();
            var missing = new FCWWW.FCWWWResult();
            caller.StartCoroutine(new FCWWW().Post(posted, "http://127.0.0.1:" + port + "/score", form));
            // The second post sends raw bytes with a null form to a path the server answers with
            // 404.
            caller.StartCoroutine(new FCWWW().Post(missing, "http://127.0.0.1:" + port + "/missing", null, System.Text.Encoding.UTF8.GetBytes("x")));

            var clock = Stopwatch.StartNew();
            // Frames keep running, for up to ten seconds, until both results have their www set.
            while ((posted.www == null || missing.www == null) && clock.Elapsed.TotalSeconds < 10)
            {
                Host.Frame();
                Thread.Sleep(5);
            }

            Assert.Null(posted.error);
            // The fields come out form-encoded in the order added, with the space in Lucky Joe as
            // + and the integer as its digits.
            Assert.Equal("POST application/x-www-form-urlencoded name=Lucky+Joe&score=1200", posted.text);
            Assert.StartsWith("404", missing.error);
        }
        finally
        {
            // Stopping in finally frees the port and ends the serving thread even when an
            // assertion fails.
            server.Stop();
        }
    }
}
