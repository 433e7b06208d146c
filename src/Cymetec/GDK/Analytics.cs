namespace Cymetec.GDK
{
    using System;
    using System.Collections.Generic;    
    using System.Reflection;
    using Extensions;
    
    /// <summary>
    /// Abstract class for a strategy of analytics event (like the ones used by Flurry)
    /// </summary>
    public abstract class AnalyticsEvent
    {
        protected AnalyticsEvent ()
        {
        }

        /// <summary>
        /// Get a dictionary representation of our analytics event, indexed by field names, containing
        /// the values of these fields. Will include all public fields.
        /// </summary>
        /// <returns>
        /// The dictionary representation.
        /// </returns>
        public Dictionary<string, object> GetDictionaryRepresentation()
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();
            
            Type type = this.GetType();
            // Only public instance fields are read; properties and non-public fields are not
            // included.
            FieldInfo[] fields = type.GetFields();
            
            try {
                foreach(FieldInfo field in fields) 
                {
                    // If one field fails, the fields already read are kept and the partial
                    // dictionary is returned.
                    ret[field.Name] = field.GetValue(this);
                }
            }
            catch(Exception e)
            {
                Logger.LogError("AnalyticsEvent: unable to create dictionary representation: " + e.Message,
					Logger.Channel.SERIALIZATION | Logger.Channel.ANALYTICS);
            }

            return ret;
        }
        
        /// <summary>
        /// Gets the name of the event that we wish to send to AnalyticsManager.
        /// This should be overridden by every subclass.
        /// </summary>
        public virtual string GetEventName()
        {
            // Subclasses that do not override this make SendMixpanelEvent fail; the error is only
            // logged.
            throw new NotImplementedException();
        }
    }
    
    /// <summary>
    /// The Analytics Manager manages communicating with a list of various communicators 
    /// that are configured to handle sending particular events to specific analytics tools
    /// </summary>
    public class AnalyticsManager<ResultsType>
    {
        public delegate void TrackEventHandler(string providerKey, Dictionary<string,object> eventDictionary);

        /// <summary>
        /// The event triggered when an analytics event is generated
        /// </summary>
        public TrackEventHandler TrackEvent;

		public static string MIXPANEL_KEY = "MixPanel";
		public static string FLURRY_KEY = "Flurry";

        /// <summary>
        /// The shared manager instance.
        /// </summary>
        private static AnalyticsManager<ResultsType> _sharedManager = null;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsManager{ResultsType}"/> class.
        /// </summary>
        public AnalyticsManager()
        {
            // The shared instance is the most recently built one, and there is one per
            // ResultsType.
            AnalyticsManager<ResultsType>._sharedManager = this;
        }

		public void SendMixpanelEventName(string eventName)
		{
			try
			{
				Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
				
				// An event with no properties is sent as its name mapped to an empty dictionary.
				eventDictionary[eventName] = new Dictionary<string, object>();
				
				// No null check on TrackEvent here: with no subscribers the call throws, and the
				// exception is logged by the catch below.
				TrackEvent(AnalyticsManager<ResultsType>.MIXPANEL_KEY, eventDictionary);				
			}
			catch(Exception e)
			{
				Logger.LogError("AnalyticsManager: SendMixpanelEventName: failed " + e.Message, Logger.Channel.ANALYTICS);
			}
		}
		
        /// <summary>
        /// Sends a Mixpanel event. Don't use this. Use the PlayerSession or GameController as a feed into this system.
        /// </summary>
        /// <param name="e">The event to send to Mixpanel</param>
        public void SendMixpanelEvent(AnalyticsEvent e)
        {
            try {
                Dictionary<string, object> eventDictionary = new Dictionary<string, object>();
                
                eventDictionary[e.GetEventName()] = e.GetDictionaryRepresentation();
                
                if(TrackEvent != null) 
                {
                    TrackEvent(AnalyticsManager<ResultsType>.MIXPANEL_KEY, eventDictionary);
                }
            }
            catch(Exception ex)
            {
                Logger.LogError("AnalyticsManager: SendMixpanelEvent: failed " + ex.Message, Logger.Channel.ANALYTICS);
            }
            
        }
        private void SendFlurryEventInternal(string eventName, object value)
        {
            try
            {
                Dictionary<string, object> eventDictionary = new Dictionary<string, object>();

                // A null value is replaced by an empty dictionary, so providers always receive a
                // value object.
                eventDictionary[eventName] = (value != null) ? value : new Dictionary<string, object>();

                if (TrackEvent != null)
                {
                    TrackEvent(AnalyticsManager<ResultsType>.FLURRY_KEY, eventDictionary);
                }
            }
            catch(Exception e)
            {
                Logger.LogError("AnalyticsManager: SendFlurryEvent: failed " + e.Message, Logger.Channel.ANALYTICS);
            }
        }
        
        /// <summary>
        /// Sends a Flurry event. Don't use this. Use the PlayerSession or GameController as a 
        /// feed into this system.
        /// </summary>
        /// <param name="eventName">The name of the event that Flurry recorded.</param>
        public void SendFlurryEvent(string eventName)
        {
            this.SendFlurryEventInternal(eventName, null);
        }
        
        /// <summary>
        /// Sends a Flurry event. Don't use this. Use the PlayerSession or GameController as a 
        /// feed into this system.
        /// </summary>
        /// <param name="eventName">The name of the event that Flurry recorded.</param>
        /// <param name="value">The value of the event that Flurry recorded.</param>
        public void SendFlurryEvent(string eventName, object value)
        {
            this.SendFlurryEventInternal(eventName, value);
        }
        
        /// <summary>
        /// Returns null until an instance has been built for this ResultsType.
        /// </summary>
        public static AnalyticsManager<ResultsType> SharedManager()
        {
            return AnalyticsManager<ResultsType>._sharedManager;
        }
    }
}
