/*
 * Extends AWorkerS with timing and status strings for display. AddWork resets the strings, and
 * StartWork starts a stopwatch and marks the status Working. Its own completion handler replaces
 * the base one and works out the end time from the stopwatch. UpdateStatus then copies Done or
 * Idle, the end time and the elapsed milliseconds into the strings.
 */
using System;
using System.ComponentModel;	// background thread
using System.Diagnostics;
using UnityEngine;

/*
	A AWorker:
		single thread application intergrated with background worker.
		Only methods that needs to be separated from main thread should run in thread.
 */
public class AWorker : AWorkerS
{
	[HideInInspector]
	public string processStatus;
	[HideInInspector]
	public string timeStart;
	[HideInInspector]
	public string timeEnd;
	[HideInInspector]
	public string timeElapsed;
	private DateTime start;
	private DateTime end;
	private string endTime;
	private Stopwatch timer;

	public override void AddWork(Action job)
	{
		ResetDisplay();
		base.AddWork (job);
	}

	public override void StartWork()
	{
		timer = new Stopwatch();
		timer.Start();
		start = DateTime.Now;
		timeStart = start.ToShortTimeString();
		timeEnd = "0";
		timeElapsed = "0";
		processStatus = "Working";
        base.StartWork();
	}

	public void ResetDisplay()
	{
		processStatus = "Idle";
		timeStart = "0";
		timeEnd = "0";
		timeElapsed = "0";
	}

	public override void UpdateStatus()
	{
		if (!_isDone) {
            processStatus = "Idle";
		} else if(_isDone) {
            processStatus = "Done";
        }
        timeEnd = endTime;
		// For a job that ran 1,500 ms this gives "1500 ms", because end is start plus stopwatch
		// time, not a wall-clock reading.
		timeElapsed = (end - start).TotalMilliseconds + " ms";
		base.UpdateStatus ();
	}
	
	protected override void SetupEvents ()
	{
		// There is no base call, so success sets only _isDone; _isWorking stays true until
		// Synchronize clears it.
		Worker.RunWorkerCompleted += delegate(object x, RunWorkerCompletedEventArgs e)
		{
			if(e.Cancelled)
			{
				end = start.AddMilliseconds(timer.ElapsedMilliseconds);
				endTime = end.ToShortTimeString();
            }	
			else if(e.Error != null)
			{
				UnityEngine.Debug.Log ("Error ~> " + e.Error.Message);
			}
			else
			{   // Worker finished successfully
				timer.Stop();
				end = start.AddMilliseconds(timer.ElapsedMilliseconds);
				endTime = end.ToShortTimeString();
				_isDone = true;
			}
		};
	}
}
