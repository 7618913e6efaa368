/*
 * Base for video ad providers: subclasses report platform support, key setup and video
 * availability, and implement requesting and showing videos. Non-rewarded video is optional and
 * off by default; a subclass that plays one calls FinishedNonRewardedVideo to notify the
 * subscriber.
 */
using System;
using UnityEngine;

public abstract class AbstractVideoHandler : MonoBehaviour {
	public abstract bool SupportedOnCurrentPlatform { get; }
	public abstract bool ApiKeysConfigured { get; }
	
	public bool CanBeUsed {
		get {
			// A provider is usable only when both checks hold, so a supported platform without
			// keys still reports false.
			return this.SupportedOnCurrentPlatform && this.ApiKeysConfigured;
		}
	}
	
	public System.Action NonRewardedVideoFinishedPlaying;
	
	public abstract bool HasVideos();
	public abstract void ShowVideo();
	
	public virtual bool SupportsNonRewardedVideos() { return false; }
	public virtual bool HasNonRewardedVideos() { return false; }
	public virtual void ShowNonRewardedVideo() {}
	
	public abstract void RequestVideo();
	public virtual void RequestNonRewardedVideo() {}
	
	protected void FinishedNonRewardedVideo() {
		if ( this.NonRewardedVideoFinishedPlaying != null ) {
			this.NonRewardedVideoFinishedPlaying();
		}
	}
	
	private string lastAvailabilityMessageLogged;
	private float timestampOfLastAvailabilityMessage;
	
	/// <summary>
	/// Drops a repeat of the last message logged within one second of the previous attempt. The
	/// timestamp is refreshed even when dropped, so a message repeated every 0.5 s is logged once
	/// and then stays silent until a gap of at least a second.
	/// </summary>
	protected void LogAvailability(string message) {
		if ( message == this.lastAvailabilityMessageLogged) {
			if ( Mathf.Abs( this.timestampOfLastAvailabilityMessage - Time.realtimeSinceStartup ) < 1.0 ) {
				this.timestampOfLastAvailabilityMessage = Time.realtimeSinceStartup;
				return;
			}
		}
		
		this.lastAvailabilityMessageLogged = message;
		this.timestampOfLastAvailabilityMessage = Time.realtimeSinceStartup;
		Debug.Log( message );
	}
}
