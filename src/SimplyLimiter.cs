using UnityEngine;

/// <summary>
/// Picks the limits that fit this device: the first of Filters that the device passes, else
/// DefaultFilter.
/// </summary>
public class SimplyLimiter : SingleBehaviour<SimplyLimiter>
{
	public DeviceLockFilter[] Filters = new DeviceLockFilter[0];
	public DeviceLockFilter DefaultFilter = new DeviceLockFilter();

	public DeviceLockFilter CurrentDeviceLockFilter {
		get {
			foreach(DeviceLockFilter filter in Filters) {
				if(filter.Passed) return filter;
			}
			return DefaultFilter;
		}
	}
}
