// Google Analytics v4 event hit builder: holds an event's category, action, label, value, custom dimensions and metrics.
using System.Collections.Generic;

/// <summary>
/// Fluent holder of an event hit's fields: a null category, action or label keeps the previous
/// value, and a repeated dimension or metric index overwrites the earlier one.
/// </summary>
public class EventHitBuilder
{
	private string eventCategory = string.Empty;
	private string eventAction = string.Empty;
	private string eventLabel = string.Empty;
	private long eventValue;
	private readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();
	private readonly Dictionary<int, string> customMetrics = new Dictionary<int, string>();

	public string GetEventCategory()
	{
		return eventCategory;
	}

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		if (eventCategory != null)
		{
			this.eventCategory = eventCategory;
		}
		return this;
	}

	public string GetEventAction()
	{
		return eventAction;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		if (eventAction != null)
		{
			this.eventAction = eventAction;
		}
		return this;
	}

	public string GetEventLabel()
	{
		return eventLabel;
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		if (eventLabel != null)
		{
			this.eventLabel = eventLabel;
		}
		return this;
	}

	public long GetEventValue()
	{
		return eventValue;
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		this.eventValue = eventValue;
		return this;
	}

	public Dictionary<int, string> GetCustomDimensions()
	{
		return customDimensions;
	}

	public EventHitBuilder SetCustomDimension(int dimensionNumber, string value)
	{
		customDimensions[dimensionNumber] = value;
		return this;
	}

	public Dictionary<int, string> GetCustomMetrics()
	{
		return customMetrics;
	}

	public EventHitBuilder SetCustomMetric(int metricNumber, string value)
	{
		customMetrics[metricNumber] = value;
		return this;
	}
}
