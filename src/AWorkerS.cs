/*
 * Wraps a BackgroundWorker that runs one job at a time for one ProcessArea. AddWork attaches a
 * DoWork handler for the job and StartWork runs it. On success the completion handler sets IsDone,
 * while IsWorking stays true. Synchronize, called from TaskManager's Update, then runs OnJobDone
 * and clears both flags, or restarts the same job when continuous is set. Init must run before
 * AddWork, because the worker is created there.
 */
using System;			// Action object
using System.ComponentModel;	// background thread
using System.Threading;
using UnityEngine;

/*
	A AWorkerS (Asynchronous Worker Single thread)
		single thread application intergrated with background worker.
		Only methods that needs to be separated from main thread should run in thread.
 */
public class AWorkerS : MonoBehaviour
{
	private const string LogTag = "AWorkerS: ";

	protected BackgroundWorker _worker;
	[SerializeField]
	protected volatile bool _isDone;
	[SerializeField]
	protected volatile bool _isWorking;
	[SerializeField]
	protected ProcessArea _area;
	[SerializeField]
	protected int _threadID;
    protected DoWorkEventHandler doWorkHandler;

	private Action _onJobDone;
	public bool continuous;
	private bool paused;
	
	public BackgroundWorker Worker {get {return _worker;}}

	public bool IsDone {get {return _isDone;}}

	public bool IsWorking {get {return _isWorking;}}

	public ProcessArea Area {get {return _area;}}

	public Action OnJobDone {
		get { return _onJobDone; }
		set { _onJobDone = value; }
	}

    void OnDisable()
    {
        // After this, Init must run again before any other call, because every method uses the
        // worker.
        _worker = null;
    }

	public void Init(){
		// An existing worker is kept; a new one is created only when the field is null.
		_worker = _worker ?? new BackgroundWorker ();
		_worker.WorkerSupportsCancellation = true;
	}
	
	public virtual void AddWork(Action job){

        // Detaching the previous handler leaves only the latest job attached, so one run never
        // executes two jobs.
        if (doWorkHandler != null)
        {
            _worker.DoWork -= doWorkHandler;
        }

        doWorkHandler = delegate (object x, DoWorkEventArgs e) {
            BackgroundWorker bw = x as BackgroundWorker;
            // A cancel requested before the thread starts skips the job and reports the run as
            // cancelled.
            if (bw.CancellationPending == true)
            {
                e.Cancel = true;
            }
            else
            {
                _threadID = Thread.CurrentThread.ManagedThreadId;
                job();
            }
        };

        _worker.DoWork += doWorkHandler;

		SetupEvents ();
	}
	
	public virtual void StartWork(){
		_isWorking = true;
		_worker.RunWorkerAsync();
	}

	public virtual void CancelWork(){
		ARController.Log(LogTag + " " + _area.ToString("G") + " cancelled.");
		_worker.CancelAsync ();
		_isDone = false;
		_isWorking = false;
	}
	
	protected virtual void SetupEvents(){
		Worker.RunWorkerCompleted += delegate(object x, RunWorkerCompletedEventArgs e)
		{
			if(e.Cancelled)
			{   // Prepare to Cancel worker.
				_isDone = false;
				_isWorking = false;
			}	
			else if(e.Error != null)
			{   // Something goes wrong
				Console.WriteLine ("Error ~> " + e.Error.Message);
			}
			else
			{   // Worker finished successfully
				_isDone = true;
			}
		};
	}

	public virtual void UpdateStatus(){

	}

	public void Synchronize(){
		if (continuous) {
			ARController.Log(LogTag + " " + _area.ToString("G") + " post processing continuous. ");
			// The callback is kept and the same DoWork handler is started again, so the job
			// repeats each time it finishes.
			DoPostProcess(false);
			StartWork();		
		} else {
			ARController.Log(LogTag + " " + _area.ToString("G") + " post processing. ");
			DoPostProcess();
		}
	}

	private void DoPostProcess(bool oneShot = true){
		if (_onJobDone != null) {
			_onJobDone ();
			if(oneShot)
				_onJobDone = null;
		}	

		_isDone = false;
		_isWorking = false;
	}
}
