/*
 * Runs nested coroutines as one enumerator. When a step yields another IEnumerator, that
 * enumerator is pushed on a stack and driven to completion before its parent resumes. Only values
 * that are not enumerators reach the caller as Current. The static helpers are frame-polling waits
 * and a combinator that steps several enumerators once per frame until each has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
public class Fiber : IEnumerator, IEnumerable
{
    public bool finished
    {
        get { return stack.Count == 0; }
    }
 
    public Fiber(IEnumerator method)
    {
        stack = new Stack<IEnumerator>();
        stack.Push(method);
    }
 
    public object Current
    {
        get { return current == null ? null : current.Current; }
    }
 
    /// <summary>
    /// Pops the top enumerator and advances it. One that yields is pushed back, and if its yield is
    /// an IEnumerator, that child goes above it and is advanced in the same call. A finished
    /// enumerator is dropped so its parent continues; false means the stack is empty.
    /// </summary>
    public bool MoveNext()
    {
        while (stack.Count > 0)
        {
            current = stack.Pop();
            if (current.MoveNext())
            {
                stack.Push(current);
                IEnumerator step = current.Current as IEnumerator;
                if (step != null)
                {
                    stack.Push(step);
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }
 
    public void Reset()
    {
        throw new NotSupportedException();
    }
 
    public IEnumerator GetEnumerator()
    {
        return this;
    }
 
    /// <summary>
    /// Compares against Time.time every frame, so the wait follows timeScale and stalls while
    /// timeScale is 0.
    /// </summary>
    public static IEnumerator WaitForSeconds(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            yield return 0;
        }
    }
 
    public static IEnumerator WaitForSecondsOrAnyKeyDown(float seconds)
    {
        float end = Time.time + seconds;
        while (Time.time < end)
        {
            if (Input.anyKeyDown)
            {
                yield break;
            }
            yield return 0;
        }
    }
 
    public static IEnumerator WaitForAnyKeyDown()
    {
        while (!Input.anyKeyDown)
        {
            yield return 0;
        }
    }
 
    /// <summary>
    /// Each pass advances every enumerator one step and removes finished ones, then yields once, so
    /// all of them progress in lockstep.
    /// </summary>
    public static IEnumerator Many(params IEnumerator[] methods)
    {
        List<IEnumerator> list = new List<IEnumerator>(methods);
        while (list.Count > 0)
        {
            int i = 0;
            while (i < list.Count)
            {
                IEnumerator method = list[i];
                if (method.MoveNext())
                {
                    ++i;
                }
                else
                {
                    list.RemoveAt(i);
                }
            }
            yield return 0;
        }
    }
 
    private Stack<IEnumerator> stack;
    private IEnumerator current;
}
