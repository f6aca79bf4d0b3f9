using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used to keep a running average of a Vector3. 
/// </summary>
public class V3AverageQueue
{
    int length = -1; //the queues capacity
    List<Vector3> queue; //the running and/or full queue.
    

    //Initialize a queue of length _length to have a running average of a Vector3
    public V3AverageQueue(int length)
    {
        this.length = length;
        queue = new List<Vector3>();
    }

    //Updates the queue with a new Vector3 value, returns teh new average of the queue.
    public Vector3 Update(Vector3 next)
    {   
        while (queue.Count >= length) queue.RemoveAt(0);  //keep just enough in the list
        queue.Add(next); //Add our newest one to the list.
        return EdUtils.Average(queue);//average and return
    }
}
