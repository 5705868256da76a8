/*
 * Extension methods that return a one-shot observable firing after some Update frames or seconds;
 * it ends without firing if the MonoBehaviour is destroyed first.
 */
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public static class MonoBehaviourExtension
    {
        public static IObservable<long> DelayFrame(this MonoBehaviour mb, int frame = 1)
        {
            return Observable.TimerFrame(frame, FrameCountType.Update).TakeUntilDestroy(mb);
        }

        public static IObservable<long> DelayTime(this MonoBehaviour mb, float time)
        {
            return Observable.Timer(System.TimeSpan.FromSeconds(time)).TakeUntilDestroy(mb);
        }
    }
}
