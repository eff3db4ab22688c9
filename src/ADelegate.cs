/*
 * Runs one Action on a pool thread through the delegate's BeginInvoke and times it. StartProcess
 * shows the start time and a Working status. The completion callback stores the end time and sets
 * IsDone. A caller then invokes ShowResult to display Done, the end time and the elapsed seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// Delegate:
// Allows allocating resource dynamically TO the method, which saves memory.
// Allows Pre- and Post-Processing task during a async method call.
// Allows allocating multple methods to the delegate.
public class ADelegate : MonoBehaviour
{
	private Action _job = null;
	[SerializeField]
	private bool _isDone;
    public Text processStatus;
    public Text timeStart;
    public Text timeEnd;
    public Text timeElapsed;

    private DateTime start;
	private DateTime end;
	private string endTime;
	
	public Action Job {
		get {return _job;}
		set {_job = value;}
	}

	public bool IsDone { get { return _isDone; } }

	public void StartProcess()
	{
		if(_job != null){
			_job.BeginInvoke(delegate(IAsyncResult asyncResult){
				Action method = (Action)asyncResult.AsyncState;
				// The job, passed in as state, finishes its own call here; an exception the job
				// threw is logged, and the job still counts as done.
				try
				{
					method.EndInvoke(asyncResult);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				
				end = DateTime.Now;
				endTime = end.ToShortTimeString();
				
				_isDone = true;
			}, _job);

			start = DateTime.Now;
			timeStart.text = start.ToShortTimeString();
            processStatus.text = "Working";
        }
		else{
			Console.WriteLine(gameObject.name + " Process have no pending job to do...");
		}
	}
	
	// Let the object processOwner do something post delegate's JobDone.
	public virtual void ShowResult()
	{
		processStatus.text = "Done";
		timeEnd.text = endTime;
		timeElapsed.text = (end - start).TotalSeconds.ToString();
	}
}
