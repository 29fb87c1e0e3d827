using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text.RegularExpressions;
using NIPO.Data;
using NIPO.Plugins;
using NIPO.Util;

namespace NIPO.Controller
{
	/// <summary>
	/// Controller for registering plugins to events.
	/// </summary>
	public sealed class EventRegistrar
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="EventRegistrar"/> class.
		/// </summary>
        private EventRegistrar()
        {
        }
        #endregion

		#region Public Properties
		/// <summary>
		/// Gets the singleton instance of this controller.
		/// </summary>
		/// <value>The <see cref="EventRegistrar"/> instance for this session.</value>
        public static EventRegistrar Instance
        {
            get { return Inst; }
        }
        #endregion

		#region Public Methods
		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// matches the specified regular expression
		/// <param name="eventName">Regular expression for the event name(s) we are looking for</param>
		/// </summary>
		/// <param name="declaringType">Declaring type of the event(s) this plugin is interested in.</param>
		/// <param name="handler">The handler for the event.</param>
		/// <returns>Number of matching events that were found.</returns>
        public int RegisterEventHandler(string eventName, Type declaringType, NIPOEventHandler handler)
        {
            int count = 0;
            foreach (Plugin p in _plugins)
            {
                // An exact type match; subclasses of declaringType are not included, unlike the
                // PlugInType overloads.
                if (p.GetType() == declaringType)
                {
                    count += RegisterHandlerByName(p, eventName, handler);
                }
            }
            return count;
        }

		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// matches the specified regular expression
		/// </summary>
		/// <param name="eventName">Regular expression for the event name(s) we are looking for</param>
		/// <param name="pluginType">plugin type</param>
		/// <param name="handler">The handler for the event.</param>
		/// <returns>Number of matching events that were found.</returns>
        public int RegisterEventHandler(string eventName, PlugInType pluginType, NIPOEventHandler handler)
        {
            int count = 0;
            foreach (Plugin p in _plugins)
            {
                // A strict subclass test against the base of the category.
                if (p.GetType().IsSubclassOf(Plugin.GetType(pluginType)))
                {
                    count += RegisterHandlerByName(p, eventName, handler);
                }
            }
            return count;
        }

		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// matches the specified regular expression
		/// </summary>
		/// <param name="eventName">Regular expression for the event name(s) we are looking for</param>
		/// <param name="handler">The handler for the event.</param>
		/// <returns>Number of matching events that were found.</returns>
        public int RegisterEventHandler(string eventName, NIPOEventHandler handler)
        {
            int count = 0;
            foreach (Plugin p in _plugins)
            {
                count += RegisterHandlerByName(p, eventName, handler);
            }
            return count;
        }

		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// matches the specified regular expression
		/// </summary>
		/// <param name="eventName">Regular expression for the event name(s) we are looking for</param>
		/// <param name="handler">The handler for the event.</param>
		/// <returns>Number of matching events that were found.</returns>
		private int RegisterHandlerByName(Plugin p, string eventName, NIPOEventHandler handler)
		{
			Regex regex;

			try
			{
				// The pattern is compiled again for each plugin. Match is unanchored, so "Data"
				// also matches "NewData".
				regex = new Regex(eventName);
			}
			catch (Exception)
			{
				new Logger(GetType().FullName).WriteErrorFormat(
					"Illegal Regex Expression supplied for handler {0}",
					handler);

				return 0;
			}

			int count = 0;

		    var events = p.GetType().GetEvents();
            foreach (EventInfo e in events)
            {
                if (regex.Match(e.Name).Success)
                {
                    count++;
                    // Removing first keeps registration idempotent for the same handler on the
                    // same event.
                    e.RemoveEventHandler(p, handler);
                    e.AddEventHandler(p, handler);
                }
            }
			return count;
		}

		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// has the specified attributes.
		/// </summary>
		/// <param name="eventAttributes">Attributes in use on the events being searched for.
		/// Note that _all_ attributes must be found.</param>
		/// <param name="handler">Event handler that will be added to matching events.</param>
		/// <returns>Number of matching events that were found.</returns>
        public int RegisterEventHandler(
            [SuppressMessage(
                "Microsoft.Design",
                "CA1062:ValidateArgumentsOfPublicMethods",
                MessageId = "eventAttributes",
                Justification = "Suppressing because of null check.")]
            List<Attribute> eventAttributes,
            NIPOEventHandler handler)
        {
            if (eventAttributes == null)
            {
                return 0;
            }

            int count = 0;
            foreach (Plugin p in _plugins)
            {
                count += RegisterHandlerByAttributes(p, eventAttributes, handler);
            }
            return count;
        }

		/// <summary>
		/// Registers an event listener to all other eventual plugin's events that
		/// has the specified attributes.
		/// </summary>
		/// <param name="eventAttributes">Attributes in use on the events being searched for.
		/// Note that _all_ attributes must be found.</param>
		/// <param name="pluginType">plugin type</param>
		/// <param name="handler">Event handler that will be added to matching events.</param>
		/// <returns>Number of matching events that were found.</returns>
        public int RegisterEventHandler(
            [SuppressMessage(
                "Microsoft.Design",
                "CA1062:ValidateArgumentsOfPublicMethods",
                MessageId = "eventAttributes",
                Justification = "Suppressing because of null check.")]
            List<Attribute> eventAttributes,
            PlugInType pluginType,
            NIPOEventHandler handler)
        {
            if (eventAttributes == null)
            {
                return 0;
            }

            int count = 0;
            foreach (Plugin p in _plugins)
            {
                if (p.GetType().IsSubclassOf(Plugin.GetType(pluginType)))
                {
                    count += RegisterHandlerByAttributes(
                        p,
                        eventAttributes,
                        handler);
                }
            }
            return count;
        }

        /// <summary>
        /// Registers an event listener to all other plugin's events that
        /// has the specified attributes.
        /// </summary>
        /// <param name="attribute">Attribute in use on the events being searched for.</param>
        /// <param name="handler">Event handler that will be added to matching events.</param>
        /// <returns>Number of matching events that were found.</returns>
        public int RegisterEventHandler(
            Attribute attribute,
            NIPOEventHandler handler)
        {
            if (attribute == null)
            {
                return 0;
            }

            int count = 0;
            foreach (Plugin p in _plugins)
            {
                count += RegisterHandlerByAttributes(p, new List<Attribute> { attribute }, handler);
            }
            return count;
        }

		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// has the specified attribute.
		/// </summary>
		/// <param name="attribute">Attribute in use on the events being searched for.</param>
		/// <param name="pluginType">plugin type</param>
		/// <param name="handler">Event handler that will be added to matching events.</param>
		/// <returns>Number of matching events that were found.</returns>
		public int RegisterEventHandler(
			Attribute attribute,
			PlugInType pluginType, 
			NIPOEventHandler handler)
		{
			if (attribute == null)
			{
				return 0;
			}

			int count = 0;
			foreach (Plugin p in _plugins)
			{
				if (p.GetType().IsSubclassOf(Plugin.GetType(pluginType)))
				{
					count += RegisterHandlerByAttributes(p, new List<Attribute> { attribute }, handler);
				}
			}
			return count;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Registers an event listener to all other plugin's events that
		/// has the specified attributes.
		/// </summary>
		/// <param name="p">The plugin whose events are searched.</param>
		/// <param name="eventAttributes">Attributes in use on the events being searched for. Note
		/// that _all_ attributes must be found.</param>
		/// <param name="handler">Event handler that will be added to matching events.</param>
		/// <returns>Number of matching events that were found.</returns>
		private static int RegisterHandlerByAttributes(
			Plugin p,
			IEnumerable<Attribute> eventAttributes,
			NIPOEventHandler handler)
		{
			int count = 0;

		    var events = p.GetType().GetEvents();
            foreach (EventInfo ei in events)
            {
                var atts = new List<object>(ei.GetCustomAttributes(true));
                bool found = true;
                foreach (Attribute a in eventAttributes)
                {
                    // Attribute.Equals compares field values, so marker attributes such as
                    // DataEventAttribute match any instance. An empty list matches every event.
                    if (!atts.Contains(a))
                    {
                        found = false;
                    }
                }
                if (found)
                {
                    count++;
                    // Removing first keeps registration idempotent, as registration by name does.
                    ei.RemoveEventHandler(p, handler);
                    ei.AddEventHandler(p, handler);
                }
            }
            return count;
		}
		#endregion

		#region Fields
        private readonly List<Plugin> _plugins = new List<Plugin>();
        private static readonly EventRegistrar Inst = new EventRegistrar();
		#endregion

        #region Public Methods
        /// <summary>
        /// Adds a plugin to this instance.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns>True if the plugin was added, false otherwise.</returns>
        public bool AddPlugin(Plugin plugin)
        {
            // Duplicates are detected with Plugin equality, which is reference equality unless
            // overridden.
            if (!_plugins.Contains(plugin))
            {
                _plugins.Add(plugin);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
