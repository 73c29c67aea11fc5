/*
 * A client request is sent over TCP to an in-process GameServer, and its answer must arrive at
 * TestRequest._OnResp. Without a connection, the same request must end in a time-out instead.
 */
using System.Threading;
using Logic;
using Xunit;

// A request over TCP to the game server stand-in and back to its _OnResp; a request with no server times out.
public class NetTests
{
    /// <summary>
    /// Records the response or the time-out so the tests can check which one happened.
    /// </summary>
    public class TestRequest : tNetEvent
    {
        public tEvent mResp;
        public bool mbOverTime;

        public override void _OnResp(tEvent respEvent)
        {
            mResp = respEvent;
        }

        public override void _OnTimeOver()
        {
            mbOverTime = true;
            // The base time-out handling still runs after the flag is set.
            base._OnTimeOver();
        }
    }

    static TestRequest StartRequest()
    {
        // A fresh EventCenter and Net, so no state from an earlier test carries over.
        EventCenter.Self = new EventCenter();
        Net.Init();
        Net.Register("CS_RequestNobodyAnswers", new DefineFactory<TestRequest>());
        TestRequest request = Net.StartEvent("CS_RequestNobodyAnswers") as TestRequest;
        request.set("INDEX", 2);
        return request;
    }

    [Fact]
    public void RequestToServerComesBackToOnResp()
    {
        GameServer server = new GameServer();
        // Port 0 lets the server choose a port, and Start returns it.
        int port = server.Start(0);
        TestRequest request = StartRequest();
        Net.StartConnect("127.0.0.1", port, false, request, string.Empty, string.Empty, 1);
        // Pumps the client and the server in turn for at most 500 rounds, stopping early once the
        // response arrives.
        for (int i = 0; i < 500 && request.mResp == null; ++i)
        {
            EventCenter.Self.Process(0.02f);
            server.Process(0.02f);
            Thread.Sleep(2);
        }
        Net.Stop();
        server.Stop();

        Assert.NotNull(request.mResp);
        // The server answers a request it has no handler for with ERROR_INVALID_REQUEST and a
        // message.
        Assert.Equal((int)ERROR_CODE.ERROR_INVALID_REQUEST, (int)request.mResp["RESULT"]);
        Assert.Equal("Server has no answer for CS_RequestNobodyAnswers", (string)request.mResp["ERROR"]);
        Assert.False(request.mbOverTime);
    }

    [Fact]
    public void RequestWithNoServerEndsInOverTime()
    {
        TestRequest request = StartRequest();
        request.Start();

        // The time-out has already happened by the time Start returns.
        Assert.True(request.mbOverTime);
        Assert.Null(request.mResp);
        Assert.True(request.GetFinished());
    }
}
