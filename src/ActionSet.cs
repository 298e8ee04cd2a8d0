/*
 * Holds callbacks and counters for a batch of work; Consume moves one unit from the pending count
 * to the progress count.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

class ActionSet
{
	public Action<bool> finishEvent;
	public Action<string, int, int> progressEvent;
	public int count;
	public int progressCnt;
	public int allCnt;
    public int errorCount;
		
	public ActionSet()
	{
		count = 0;
		progressCnt = 0;
		progressEvent = null;
		finishEvent = null;
	}

	public void Consume()
	{
		count--;
		progressCnt++;
	}
}
