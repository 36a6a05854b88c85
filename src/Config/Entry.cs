/*
 * Wraps BepInEx config bindings in typed entries that bind themselves as soon as they are built.
 * Entries.Init creates a GenericEntry for its section, and that entry's constructor reads value.
 * The first read calls CreateConfig, which binds the setting through Modules.Config.BindAndOptions
 * and, when Risk of Options is loaded, registers a matching settings widget. Callers hold entries
 * as the untyped Entry base and recover the setting with Entry.get<T>.
 */
using BepInEx.Configuration;
using R2API;
using System;
using System.Collections.Generic;
using UnityEngine;
using RiskOfOptions.Options;
using RiskOfOptions;
using M4A1Mod.Modules;
using M4A1Mod.Survivors.M4A1.Utils;

namespace M4A1Mod.Survivors.M4A1.Config
{
	class Entry
	{
		public string sectionName = "";
		public string title = "";
		public string description = "";
		public bool restartRequired = false;

		/// <summary>
		/// Succeeds only when T is exactly the type the entry was created with. A float entry read
		/// as int, or a null entry, fails the is test, is logged and throws InvalidCastException.
		/// Each call returns the current ConfigEntry value, so changes made while the game runs
		/// show up on the next read.
		/// </summary>
		public static T get<T>(Entry entry)
        {
			if(entry is GenericEntry<T>)
            {
				return ((GenericEntry<T>)entry).value;
            }
            else
            {
				Log.Debug("Invalid cast! Attempted to obtain " + typeof(T).Name + " from config value 'sectionName': " + entry?.sectionName + " 'title': " + entry?.title + ", 'description': " + entry?.description);
				throw new InvalidCastException();
            }
        }
	}

	class GenericEntry<T> : Entry
    {
		public T baseValue;
		private ConfigEntry<T> entry;
		/// <summary>
		/// Binds on the first read and caches the ConfigEntry, so later reads only return its
		/// Value.
		/// </summary>
		public T value
        {
            get
            {
                if(entry is null)
                {
					entry = CreateConfig(sectionName, title, baseValue, description, restartRequired);
                }

				return entry.Value;
            }
        }

        public GenericEntry(string _sectionName, string _title, T _baseValue, string _description = "", bool _restartRequired = false)
        {
			Log.DebugConditional($"section: {_sectionName}, title: {_title}, baseValue: {_baseValue}, description: {_description}, restartRequired: {_restartRequired}", Log.DebugLevel.Spammy);

			sectionName = _sectionName;
			title = _title;
			baseValue = _baseValue;
            description = _description;
			restartRequired = _restartRequired;

			// Discarding a read of value forces the binding now, so the setting exists before
			// anything asks for it.
			_ = value;

			Log.DebugConditional($"current value of {title}: {value}", Log.DebugLevel.Spammy);
		}

		private ConfigEntry<T> CreateConfig(string sectionName, string title, T baseValue, string description, bool restartRequired)
        {
			var x = Modules.Config.BindAndOptions(sectionName, title, baseValue, description, restartRequired);

			if(PluginAvailability.RiskOfOptions)
            {
				CreateRiskOfOptionsEntry(x);
			}

			return x;
		}

		/// <summary>
		/// Only bool, float, int and string settings get a widget. An entry of any other type is
		/// still bound but gets no settings-menu option.
		/// </summary>
		private void CreateRiskOfOptionsEntry(ConfigEntry<T> entry)
        {			
			if(entry is ConfigEntry<bool>)
            {
				ModSettingsManager.AddOption(new CheckBoxOption(entry as ConfigEntry<bool>));
            }
			else if(entry is ConfigEntry<float>)
            {
				ModSettingsManager.AddOption(new FloatFieldOption(entry as ConfigEntry<float>));
            }
			else if(entry is ConfigEntry<int>)
            {
				ModSettingsManager.AddOption(new IntFieldOption(entry as ConfigEntry<int>));
            }
			else if(entry is ConfigEntry<string>)
            {
				ModSettingsManager.AddOption(new StringInputFieldOption(entry as ConfigEntry<string>));
            } //else it's something we don't care about
		}
	}

	class Entries
    {
		readonly List<Entry> entries = new List<Entry>();
		string sectionName;

		public Entries(string sectionName)
        {
			this.sectionName = sectionName;
        }

		/// <summary>
		/// The type of baseValue picks T, so 30 yields an int entry and 30f a float entry. That
		/// choice fixes which Entry.get&lt;T&gt; call works later.
		/// </summary>
		public GenericEntry<T> Init<T>(string title, T baseValue, string description = "", bool restartRequired = false)
        {
			var x = new GenericEntry<T>(sectionName, title, baseValue, description, restartRequired);
			entries.Add(x);

			return x;
        }
	}
}
