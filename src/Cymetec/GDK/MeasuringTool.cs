/*
 * Measures frame rate over tagged trials and reports averaged statistics. StartMeasuring clears
 * the per-trial buffers and starts the clock, and Update must run every frame to record frame
 * delays while TrackEvent adds notes. StopMeasuring turns the buffers into a MeasurementResults
 * and queues it as a trial if it is valid. On request it also posts the average of all queued
 * trials and then clears them. All state is static, so every caller shares one measurement and one
 * trial list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Cymetec.GDK;
using Cymetec.GDK.Extensions;
using Cymetec.ShipDestroyer;

namespace Cymetec.GDK 
{
    public class MeasurementResults
    {
        public float AverageFramerate = 0;
        public float MedianFramerate = 0;
        public float MinFramerate = 0;
        public float MaxFramerate = 0;
        public float StdDeviation = 0;
        public int FramesRendered = 0;
        public int FramesUnderThirtyFPS = 0;
        public int FramesUnderFortyFiveFPS = 0;
        public int FramesUnderSixtyFPS = 0;
        public float MeasurementTimeInSeconds = 0;
        public string Tag = "Unkown";
        public List<string> Events = new List<string>();

        /// <summary>
        /// Requires at least three frames, the same minimum that ComputeResults enforces.
        /// </summary>
        public bool IsValid()
        {
            return FramesRendered > 2 && Tag != "Unknown";
        }
    }

    public class WebDataEnvelope
    {
        public MeasurementResults Results;
        public int NumTrials = 0;
        public string Bundle = "Unknown";     
        public string Environment = "Unknown";
        public string Device = "Unknown";  
    }

    public class MeasuringTool 
    {
        /// <summary>
        /// Cap applied both to the average and to every per-frame rate, so no reported rate exceeds
        /// 60.
        /// </summary>
        private const float MaxFramerate = 60.0f;
        private const string EndpointUrl = "http://perf-reports.example/save/";

        private static bool _isMeasuring = false;
        /// <summary>
        /// Holds one unscaled delta per frame of the current measurement. Reset replaces it, so it
        /// is non-null only once Reset or StartMeasuring has run.
        /// </summary>
        private static List<float> _frameDelaysInSeconds;
        private static List<string> _events;
        /// <summary>
        /// Valid results from earlier StopMeasuring calls. They are kept across StartMeasuring and
        /// cleared only after posting or by StopMeasuringAndReset.
        /// </summary>
        private static List<MeasurementResults> _trials = new List<MeasurementResults>(); 
        private static DateTime _startTime;
        private static DateTime _endTime;
        private static string _tag;

        /// <summary>
        /// Clears only the current measurement, and queued trials survive. Results already returned
        /// keep the old events list, because a new list is created here rather than the old one
        /// being cleared.
        /// </summary>
        private static void Reset()
        {
            _isMeasuring = false;
            _events = new List<string>();
            _frameDelaysInSeconds = new List<float>();
            _startTime = DateTime.Now;
            _endTime = DateTime.Now;
        }

        private static void ResetTrials()
        {
            _trials.Clear();
        }

        private static MeasurementResults ComputeResults()
        {
            Dictionary<int, int> fpsToNumFramesLookup = new Dictionary<int, int>();
            MeasurementResults results = new MeasurementResults();
            var duration = _endTime - _startTime;

            // Returns null for a zero-length interval or for fewer than three frames; QueueResults
            // then rejects that null.
            if(duration.TotalSeconds == 0 || _frameDelaysInSeconds.Count < 3)
            {
                Logger.LogError("MeasuringTool: ComputeResults: haven't measured long enough to do calculations", Logger.Channel.DEBUG);
                return null;
            }

            // The events list is shared by reference. Reset swaps in a fresh list, so events
            // tracked after this call never reach these results.
            results.Events = _events;
            results.FramesRendered = _frameDelaysInSeconds.Count;
            results.MeasurementTimeInSeconds = (float)duration.TotalSeconds;

            // The average comes from frame count over wall time, not from the deltas. For example,
            // 90 frames in 2 s gives 45, and 200 frames in 2 s gives 100, which is capped to 60.
            float averageFps = Math.Min(results.FramesRendered / results.MeasurementTimeInSeconds, MaxFramerate);

            results.AverageFramerate = averageFps;

            // For calculating std deviation
            float frameDelay = 0;
            float meanDistance = 0;
            float sumOfDistances = 0;

            // Other measures
            int minFps = (int)MaxFramerate;
            int maxFps = 0;
            float fps = 0;

            for(int i = 0; i < _frameDelaysInSeconds.Count; i++)
            {
                frameDelay = _frameDelaysInSeconds[i];
                // A delay of 0.025 s gives 40, and 0.01 s gives 100, which the cap turns into 60.
                // The histogram key is the truncated whole rate, so 0.03 s (33.3) lands on 33.
                fps = 1.0f / frameDelay;

                if(fps > MaxFramerate)
                {
                    fps = MaxFramerate;
                }

                int wholeFps = (int)fps;

                if(!fpsToNumFramesLookup.ContainsKey(wholeFps))
                {
                    fpsToNumFramesLookup[wholeFps] = 1;
                }
                else
                {
                    fpsToNumFramesLookup[wholeFps] = fpsToNumFramesLookup[wholeFps] + 1;
                }

                maxFps = (wholeFps > maxFps) ? wholeFps : maxFps;
                minFps = (wholeFps < minFps) ? wholeFps : minFps;

                // Distances are taken from the capped time-based average, not from the mean of the
                // per-frame rates. Each distance uses the unrounded capped rate.
                meanDistance = averageFps - fps;
                sumOfDistances += (meanDistance * meanDistance);
            }

            results.MaxFramerate = maxFps;
            results.MinFramerate = minFps;

            // This is the population standard deviation: the square root of the mean squared
            // distance over all N frames.
            double inverseOfNumDelays = 1.0 / _frameDelaysInSeconds.Count;
            results.StdDeviation = (float)Math.Sqrt(inverseOfNumDelays * sumOfDistances);

            int cumulativeFrames = 0;
            int medianFps = 0;
            int numFramesUnderThirty = 0;
            int numFramesUnderFortyFive = 0;
            int numFramesUnderSixty = 0;
            int val = 0;

            foreach(int key in new SortedDictionary<int, int>(fpsToNumFramesLookup).Keys)
            {
                val = fpsToNumFramesLookup[key];

                // Walks whole rates in ascending order, counting frames, and picks the rate at
                // which half of all frames have been reached: the (lower) median.
                cumulativeFrames += val;
                // Take counts of 2 frames at 30, 3 at 40 and 1 at 60, six frames in all. At 30 the
                // running total is 2, which is under half. At 40 the total before is 2 (4 < 6) and
                // the total after is 5 (10 ≥ 6), so the median is 40. At 60 the total before is
                // already past half.
                if((cumulativeFrames - val) * 2 < _frameDelaysInSeconds.Count && cumulativeFrames * 2 >= _frameDelaysInSeconds.Count)
                {
                    medianFps = key;
                }  

                // Used for calculating buckets of frame quantity 
                if(key < 30)
                {
                    numFramesUnderThirty += val;
                }
                else if(key < 45)
                {
                    numFramesUnderFortyFive += val;
                }
                else
                {
                    numFramesUnderSixty += val;
                }
            }

            results.MedianFramerate = medianFps;
            results.FramesUnderThirtyFPS = numFramesUnderThirty;
            results.FramesUnderFortyFiveFPS = numFramesUnderFortyFive;
            results.FramesUnderSixtyFPS = numFramesUnderSixty;
            results.Tag = _tag;

            return results;
        }

        private static string GetBundle()
        {
            try
            {
                // Uses the first two characters of the custom turn config type name. Any failure,
                // such as a null type or a name shorter than two characters making Substring
                // throw, yields Unknown.
                var bundle  = Introspection.CustomTurnConfigType.Name;
                return      bundle.Substring(0, 2);
            }
            catch
            {
                return "Unknown";
            }
        }

        private static string GetDeviceDescription()
        {
            return string.Format("{0} - {1}", SystemInfo.deviceType.ToString(), SystemInfo.deviceModel.ToString());
        }

        private static string GetEnvironment()
        {
            // The first matching flag wins, with Editor checked before iOS and Android.
            if(Introspection.Editor)
            {
                return "Editor";
            }
            if(Introspection.iPhone)
            {
                return "iOS";
            }
            if(Introspection.Android)
            {
                return "Android";
            }

            return "Other";
        }

        private static MeasurementResults GetAveragedResults()
        {
            MeasurementResults avgResults = new MeasurementResults();

            // With no trials this returns zeroed results with the default tag rather than null.
            if(_trials.Count == 0)
            {
                Logger.LogError("GetAveragedResults: no trials", Logger.Channel.PERFORMANCE);
                return avgResults;
            }

            foreach(MeasurementResults results in _trials)
            {
                avgResults.AverageFramerate += results.AverageFramerate;
                avgResults.MedianFramerate += results.MedianFramerate;             
                avgResults.MinFramerate += results.MinFramerate;             
                avgResults.MaxFramerate += results.MaxFramerate;             
                avgResults.StdDeviation += results.StdDeviation;                             
                avgResults.FramesRendered += results.FramesRendered;             
                avgResults.FramesUnderThirtyFPS += results.FramesUnderThirtyFPS;             
                avgResults.FramesUnderFortyFiveFPS += results.FramesUnderFortyFiveFPS;             
                avgResults.FramesUnderSixtyFPS += results.FramesUnderSixtyFPS;             
                avgResults.MeasurementTimeInSeconds += results.MeasurementTimeInSeconds;  
                // Tag ends as the last trial's tag, and events are concatenated across trials
                // rather than averaged.
                avgResults.Tag = results.Tag;
                avgResults.Events.AddRange(results.Events);
            }

            int numTrials = _trials.Count;

            avgResults.AverageFramerate /= numTrials;
            avgResults.MedianFramerate /= numTrials;                     
            avgResults.MinFramerate /= numTrials;                     
            avgResults.MaxFramerate /= numTrials;                                  
            avgResults.StdDeviation /= numTrials;                              
            // The count fields are ints, so the division truncates: 100 and 101 frames over two
            // trials average to 100.
            avgResults.FramesRendered /= numTrials;                      
            avgResults.FramesUnderThirtyFPS /= numTrials;                     
            avgResults.FramesUnderFortyFiveFPS /= numTrials;                     
            avgResults.FramesUnderSixtyFPS /= numTrials;                     
            avgResults.MeasurementTimeInSeconds /= numTrials;


            return avgResults;
        }

        private static WebDataEnvelope GetAveragedDataForTrials()
        {
            WebDataEnvelope envelope  = new WebDataEnvelope();
            // Bundle, device and environment are read now, at post time, not when each trial was
            // measured.
            envelope.Bundle         = GetBundle();
            envelope.Device         = GetDeviceDescription();
            envelope.Environment    = GetEnvironment();
            envelope.Results        = GetAveragedResults();
            envelope.NumTrials      = _trials.Count;

            return envelope;
        }

        private static void QueueResults(MeasurementResults results)
        {
            // Null or invalid results are dropped with an error, so they never enter the average.
            if(results == null || !results.IsValid())
            {
                Logger.LogError("MeasuringTool: QueueResults: null or bad results", Logger.Channel.PERFORMANCE);
                return;
            }

            _trials.Add(results);
        }
           
        private static void PostResults()
        {
            WebDataEnvelope envelope    = GetAveragedDataForTrials();
            string json                 = envelope.Serialize();

            // In the editor the JSON is only logged and is not sent.
            if(Introspection.Editor)
            {
                Logger.Log(json, Logger.Channel.PERFORMANCE);
                return;
            }

            string id; 
            // A random number from 0 up to int.MaxValue is appended to the endpoint as the report
            // id, so repeated posts go to different URLs unless the number repeats.
            id = UnityEngine.Random.Range(0, int.MaxValue).ToString(); // randomly generate report id
            var url = EndpointUrl + id;

            Hashtable headers = new Hashtable();
            headers["Content-Type"] = "application/json";
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(json);
            // WWW sends the UTF-8 JSON body as a POST with the JSON content type. The request runs
            // on its own, and its response is not read here.
            WWW www = new WWW(url, postData, headers);
            if (www.isDone)
            {
            }
        }

        public static void TrackEvent(string eventString)
        {
            // Events are accepted only between StartMeasuring and StopMeasuring; outside that
            // window they are logged as errors and dropped.
            if(_isMeasuring && _events != null)
            {
                _events.Add(eventString);
            }
            else
            {
                Logger.LogError("MeasuringTool: TrackEvent: not measuring", Logger.Channel.PERFORMANCE);
            }
        }

        public static void StopMeasuringAndReset()
        {
            // Drops queued trials and any measurement in progress without computing or posting
            // anything.
            ResetTrials();
            Reset();
        }

        public static void StartMeasuring(string tag)
        {
            // A second start while measuring is refused, so the first tag and start time stay in
            // effect.
            if(_isMeasuring)
            {
                Logger.LogError("MeasuringTool: StartMeasuring: already measuring", Logger.Channel.PERFORMANCE);
                return;
            }

            Reset();
            _startTime = DateTime.Now;
            _isMeasuring = true;
            _tag = tag;
        }

        public static MeasurementResults StopMeasuring(bool postResults)
        {
            if(!_isMeasuring)
            {
                Logger.LogError("MeasuringTool: StartMeasuring: not measuring", Logger.Channel.PERFORMANCE);
                return null;
            }

            _isMeasuring = false;
            _endTime = DateTime.Now;

            MeasurementResults results = ComputeResults();
            QueueResults(results);

            // Posting averages every queued trial, including this one if it passed validation, and
            // then clears the list. The returned results may still be null.
            if(postResults)
            {
                PostResults();
                ResetTrials();
            }

            return results;
        }

        public static bool DoesTagMatchLastTrial(string tag)
        {
            if(_trials == null || _trials.Count == 0)
            {
                Logger.LogError("MeasuringTool: DoesTagMatchLastTrial: no previous trials", Logger.Channel.PERFORMANCE);
                return false;
            }

            // Compares with the most recent valid trial; null or failed results were never queued,
            // so they cannot match.
            return _trials[_trials.Count-1].Tag == tag;
        }

        public static void Update()
        {
            if(_isMeasuring)
            {
                // Must be called once per frame while measuring. Each call adds one frame delta,
                // unscaled as FPSMeter reads it, so the count is the number of frames rendered.
                _frameDelaysInSeconds.Add(Time.deltaTime / Time.timeScale);
            }
        }
    }
}
