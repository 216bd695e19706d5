/*
 * Starts the CUDLR console from Brain on a free loopback port, types commands to it over HTTP
 * while the main thread keeps running frames, and checks their effect on Application, Brain and
 * Time. The test changes the static CUDLR.Server.Port and Brain.CURRENT_TARGET_FPS, so it puts the
 * frame rate back and resets the Host, then checks the server is off.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    static int FreePort()
    {
        // Port 0 makes the system pick an unused port; the listener is stopped at once so the
        // console can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // The console answers once the main thread has run the command, so frames run meanwhile.
    static string Type(HttpClient http, string line)
    {
        var answer = http.GetStringAsync("http://127.0.0.1:" + CUDLR.Server.Port + "/console/run?command=" + Uri.EscapeDataString(line));
        // The deadline bounds the frame loop; past it, answer.Result blocks until the request
        // finishes or throws.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!answer.IsCompleted && DateTime.UtcNow < deadline)
        {
            Host.Frame();
            Thread.Sleep(1);
        }
        return answer.Result;
    }

    [Fact]
    public void ConsoleStartedAsBrainDoesRunsTypedCommands()
    {
        Host.Reset();
        CUDLR.Server.Port = FreePort();
        var brain = new GameObject("Brain").AddComponent<Brain>();
        brain._fakeBrain = true;
        brain.StartCoroutine(Brain.SetupCudlr(0f, brain.gameObject));
        // Frames run for up to 5 s of game time until the server reports itself enabled.
        Host.RunUntil(() => CUDLR.Server.Enabled, 5f);
        Assert.True(CUDLR.Server.Enabled);

        using (var http = new HttpClient())
        {
            Assert.Contains("fps set to 45", Type(http, "set fps 45"));
            Assert.Equal(45, Application.targetFrameRate);
            Assert.Equal(45, Brain.CURRENT_TARGET_FPS);

            // timeScale is read first so the rejected command can be shown to leave it unchanged.
            float timeScale = Time.timeScale;
            Assert.Contains("set timescale requires a float argument", Type(http, "set timescale"));
            Assert.Equal(timeScale, Time.timeScale);
        }

        Brain.CURRENT_TARGET_FPS = 30;
        Host.Reset();
        Assert.False(CUDLR.Server.Enabled);
    }
}
