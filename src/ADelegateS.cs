/*
 * Runs one method asynchronously and calls a completion callback on the main thread. Callers set
 * SyncToAsyncMethod, optionally set OnAsyncMethodDone, then call StartWork. Update polls each
 * frame; once the work is complete it ends the call, runs the callback once and clears it.
 */
using System;
using System.Threading;
using UnityEngine;

//Delegate with single vs multithread operation.
public class ADelegateS : MonoBehaviour
{
    // The method signature for the asynchronous method. Instantiated in Start()
    private delegate void AsyncMethodCaller();

    // The method we want to process on the delegate.
    private AsyncMethodCaller _asyncMethodCaller;
    private Action _onAsyncMethodDone;
    
    // The related IAsyncResult to our asynchronous method.
    private IAsyncResult result;

    // Expose the inner Method as we don't want to visible to other
    public Action SyncToAsyncMethod
    {
        set
        {
            _asyncMethodCaller = new AsyncMethodCaller(value);
        }
    }

    public Action OnAsyncMethodDone
    {
        set
        {
            _onAsyncMethodDone = value;
        }
    }

    // IoC the Method we want to call, async mode.
    public void StartWork()
    {
        // SyncToAsyncMethod must be set first; calling this again while a job runs replaces the
        // tracked result with the new one.
        result = _asyncMethodCaller.BeginInvoke(null, null);
    }

    void Update()
    {
        if (result != null)
        {
            if (!result.IsCompleted)
            {   // Save as much CPU power as possible.
                // This sleep blocks the main thread, so each frame takes at least 10 ms longer
                // while the job is still running.
                Thread.Sleep(10);
            }
            else
            {   // Let AsynchOperation do its work first. An exception it threw is logged once.
                try
                {
                    _asyncMethodCaller.EndInvoke(result);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                if(_onAsyncMethodDone != null){
                    _onAsyncMethodDone();
                    _onAsyncMethodDone = null;
                }
                result = null;
            }
        }

    }
}
