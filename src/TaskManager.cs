/*
 * Queues jobs by ProcessArea and hands each one to the AWorkerS component for that area on the
 * same GameObject. QueueWork adds a Process to a wait list. Update starts each waiting job whose
 * worker is idle, then syncs the Update, Load and PostProcess areas so finished jobs run their
 * callbacks on the main thread.
 */
using UnityEngine;
using System.ComponentModel;
using System.Collections.Generic;
using System;		// System Delegate

[Serializable]
public class Process
{   //Work area	//Container for background thread
	public ProcessArea workArea;
	public Action job;				//DoWork (in backgroundworker)
	public Action onJobDone;	//RunWorkerCompleted (in background worker)

	public Process(ProcessArea area, Action job, Action onJobDone)
	{
		workArea = area;
		this.job = job;
		this.onJobDone = onJobDone;
	}
}

// Interface for the user the queue work process
public class TaskManager : MonoBehaviour
{
	private static TaskManager _instance = null;
	public static TaskManager Instance { get{ return _instance; } }
	
	private List<Process> waitingProcesses = new List<Process>();	// Work waitlist buffer
	private Dictionary<ProcessArea, AWorkerS> workers = new Dictionary<ProcessArea, AWorkerS>();	// Work dictionary					
	
	void Awake()
	{
		// Only the first instance registers itself and collects workers; any later instance stays
		// inert.
		if(_instance == null){
			_instance = this;
			Init ();
		}
	}

	void Update()
	{
		// Iteration makes sure no one left behind...
		for(int i = waitingProcesses.Count - 1; i > -1; i--)
		{
			Process process = waitingProcesses[i];
			AWorkerS worker = workers[process.workArea];
			
			if(!worker.IsWorking)
			{
				worker.OnJobDone = process.onJobDone;
				worker.AddWork(process.job);
				worker.StartWork();
				waitingProcesses.Remove(process);	
			}
		}

		Sync(ProcessArea.Update);
		Sync(ProcessArea.Load);
		Sync(ProcessArea.PostProcess);
	}
	
	public void Init()
	{
		foreach(AWorkerS worker in GetComponents<AWorkerS>())
		{
			worker.Init();	
			// Two workers with the same area make Add throw.
			workers.Add (worker.Area, worker);
		}
	}

	public void QueueWork(ProcessArea area, Action work, Action onWorkFinished)
	{
		waitingProcesses.Add(new Process(area, work, onWorkFinished));
	}
	
	public void EndTask(ProcessArea area)
	{
		workers[area].CancelWork();
	}

	public void ResumeWork(ProcessArea area)
	{
		AWorkerS worker = workers[area];
		if(!worker.IsWorking)
			worker.StartWork();
	}

	public ProcessStatus CheckProcessStatus(ProcessArea area)
	{
		AWorkerS worker = workers[area];
		
		// JobDone needs both flags, because finished work keeps IsWorking true until Synchronize
		// resets it.
		if(worker.IsWorking && worker.IsDone)
		{
			return ProcessStatus.JobDone;
		}
		else if(worker.IsWorking && !worker.IsDone)
		{
			return ProcessStatus.InProcess;
		}
		else
		{
			return ProcessStatus.OnStandby;
		}
	}
	
	public void Sync(ProcessArea area)
	{
		if(CheckProcessStatus(area) == ProcessStatus.JobDone){
			workers[area].Synchronize();	
		}
	}
}

public enum ProcessArea { Update, Load, PostProcess }

public enum ProcessStatus { OnStandby, InProcess, JobDone }
