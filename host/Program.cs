// The start: plays the engine's part. It builds what the game's scene holds (a "Main Camera" object carrying
// MainCameraLogic, and an "audio" object with an AudioSource) and calls, frame after frame until Application.Quit,
// the messages the engine calls on a MonoBehaviour.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	private static MainCameraLogic logic;
	private static Stopwatch clock;
	private static double lastFrame;

	public static int Main()
	{
		Setup();
		// Ctrl+C is the console's way of closing the window: the engine then quits as after Application.Quit.
		Console.CancelKeyPress += delegate( object sender, ConsoleCancelEventArgs e ) { e.Cancel = true; Application.Quit(); };
		while ( !Application.QuitRequested )
			Frame();
		Send( "OnApplicationQuit" );
		return 0;
	}

	public static void Setup()
	{
		GameObject audio = new GameObject( "audio" );
		audio.AddComponent<AudioSource>();
		GameObject camera = new GameObject( "Main Camera" );
		camera.AddComponent<Camera>();
		logic = camera.AddComponent<MainCameraLogic>();
		Send( "OnEnable" );
		Send( "Start" );
		clock = Stopwatch.StartNew();
	}

	public static void Frame()
	{
		double now = clock.Elapsed.TotalSeconds;
		Time.deltaTime = (float)( now - lastFrame );
		lastFrame = now;
		Send( "Update" );
		MonoBehaviour.AdvanceCoroutines();
		Event.current = new Event { type = EventType.Layout };
		Send( "OnGUI" );
		Event.current = new Event { type = EventType.Repaint };
		Send( "OnGUI" );
		Send( "OnPostRender" );
		int sleep = (int)( 1000.0 / 60 - ( clock.Elapsed.TotalSeconds - now ) * 1000 );
		if ( sleep > 0 )
			Thread.Sleep( sleep );
	}

	private static void Send( string message )
	{
		MethodInfo method = typeof( MainCameraLogic ).GetMethod( message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );
		if ( method == null )
			return;
		try
		{
			method.Invoke( logic, null );
		}
		catch ( TargetInvocationException e )
		{
			UnityEngine.Debug.LogException( e.InnerException );
		}
	}
}
