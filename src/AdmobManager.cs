/*
 * Runs the rewarded-video flow across the network session. AdmobStart initializes the ad SDK,
 * attaches handlers and loads the first ad, and every closed ad triggers a reload. A click first
 * disconnects from Photon and sets isPlaying; GameManager's disconnect callback then calls ShowAd,
 * the reward handler records the amount, and resuming the app reconnects and rejoins. The three
 * public fields are read by the room-join logic and cleared through ResetRewardFlags.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AdmobManager : MonoBehaviour {
	// AdMob
	[SerializeField] private bool isTest = true;
	private RewardBasedVideoAd rewardBasedVideo;

	// 유저가 보상형 광고를 시청중
	public bool isPlaying;
	// 유저가 보상형 광고를 시청했다.
	public bool isRewardSuccess;
	// 보상으로 받을 포인트
	public int amount;

	public void AdmobStart() {
		string appId = "";
		if(isTest) {
			appId = "ca-app-pub-3940256099942544~3347511713";
		}
		else {
			appId = "ca-app-pub-0000000000000000~0000000000";
		}
		MobileAds.Initialize (appId);
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;

		// Handlers are attached before the first LoadAd, so the loaded or failed event of that
		// first request reaches them.
		this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

		this.RequestRewardBasedVideo (); // 광고 설정
	}

	private void RequestRewardBasedVideo() {
		string adUnitId = "";
		if(isTest) {
			adUnitId = "ca-app-pub-3940256099942544/5224354917";
		}
		else {
			adUnitId = "ca-app-pub-0000000000000000/0000000000";
		}
		AdRequest request = new AdRequest.Builder().Build ();
		this.rewardBasedVideo.LoadAd (request, adUnitId);
	}

	public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args) {
		MonoBehaviour.print ("HandleRewardBasedVideoLoaded event received");
	}

	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) {
		MonoBehaviour.print ("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
	}

	public void HandleRewardBasedVideoRewardedFailed(object sender, AdFailedToLoadEventArgs args) {
		MonoBehaviour.print ("HandleRewardBasedVideoRewardedFailed event received");
	}

	public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args) {
		MonoBehaviour.print ("HandleRewardBasedVideoOpened event received");
	}

	public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args) {
		MonoBehaviour.print ("HandleRewardBasedVideoStarted event received");
	}

	public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args) {
		// Requesting the next ad as soon as one closes means IsLoaded can be true again by the
		// next click.
		this.RequestRewardBasedVideo ();
	}

	public void HandleRewardBasedVideoRewarded(object sender, Reward args) {
		isRewardSuccess = true;
		// Amount is a double and the cast truncates, so 2.9 becomes 2; both values stay set until
		// ResetRewardFlags.
		amount = (int)args.Amount;
	}

	public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args) {
		MonoBehaviour.print ("HandleRewardBasedVideoLeftApplication event received");
	}

	// 버튼으로 ShowAd 호출될 시에 커낵트 종료 -> 보상형 광고 시청 -> 광고가 닫히면 다시 접속 -> 보상 지급
	public void OnBtnViewAdClicked() {
		// With no network the click does nothing; with network but no ready ad it only requests
		// one, and the user must click again.
		if(Application.internetReachability != NetworkReachability.NotReachable) {
			if(this.rewardBasedVideo.IsLoaded ()) {
				isPlaying = true;
				// Disconnecting does not show the ad by itself: OnDisconnectedFromPhoton sees
				// isPlaying and calls ShowAd.
				PhotonNetwork.Disconnect ();
			} else {
				this.RequestRewardBasedVideo();
			}
		}
	}

	public void ShowAd() {
		if(this.rewardBasedVideo.IsLoaded ()) {
			this.rewardBasedVideo.Show ();
		} else {
			this.RequestRewardBasedVideo();
		}
	}
	// 광고가 닫히는 상황의 경우 자동으로 버그가 일어날 사항이 있으니, 그에 대한 예외 처리 수행.
	public void OnApplicationPause(bool pause) {
		// A resume (pause false) while isPlaying is treated as the ad having closed; resumes
		// outside the ad flow are ignored.
		if(this.isPlaying && !pause) {
            // 광고창이 닫힐 때 종료 버튼을 누른 것처럼 동작하여 보상창을 연다.
            FindObjectOfType<RoundManager>().ShowRewardPanel();
            // After the rejoin, OnJoinedRoom refreshes or closes this reward panel depending on
            // isRewardSuccess.
            FindObjectOfType<RoundManager>().CloseWinnerPanel();
            // 광고창이 닫힐 때 접속한다.
            PhotonNetwork.ReconnectAndRejoin();
		}
	}

	public void ResetRewardFlags() {
		// Called by OnJoinedRoom after the reward is saved or skipped, so the next join counts as
		// a normal one.
		this.isPlaying = false;
		this.isRewardSuccess = false;
		this.amount = 0;
	}

}
