/*
 * Posts local Android notifications built from a props object and routes taps on their action
 * buttons back through a private broadcast receiver into the shared notification response handler.
 * Both methods take their context from MainActivity.Instance. CreateNotificationChannel must run
 * first on Android 8.0 and later, because createNotification posts to the same channel id.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using JalteNia.Droid;
namespace JalteNia.Droid

{
	public static class SONotificationManager
	{
		public static NotificationBaarButtonBroadcastReceiver receiver;

		public static void createNotification(SOMobileEnterpriseNotification.NotificationBuider props)
		{
			var mActivity = MainActivity.Instance;

			var builder = new AndroidX.Core.App.NotificationCompat.Builder(mActivity, "com.miteren.SOMHorizon");

			// Tapping the notification body does nothing unless an action below matches the
			// default action id.
			builder.SetContentIntent(null);

			var notificationBuilder = builder.SetSmallIcon(Resource.Drawable.icon)
					.SetTicker(props.Title)
					.SetContentTitle(props.Title)
					.SetContentText(props.Body)
					.SetContentInfo(props.SubTitle)
					.SetAutoCancel(true);


			if (props.ActionSet != null)
			{
				receiver = new NotificationBaarButtonBroadcastReceiver();
				// Handle action button clicks
				foreach (SOMobileEnterpriseNotification.NotificationAction action in props.ActionSet.Actions)
				{
					var isDefaultAction = false;
					if (action.ActionId == props.ActionSet.DefaultNotificationActionId)
					{
						isDefaultAction = true;
					}

					var buttonIntent = new Intent(mActivity, typeof(NotificationBaarButtonBroadcastReceiver));
					// Giving each intent its own action string keeps the pending intents apart,
					// even when two loop passes get the same request code.
					buttonIntent.SetAction(action.ActionId);
					buttonIntent.PutExtra("ActionSetId", props.ActionSet.ActionSetId);
					buttonIntent.PutExtra("ActionId", action.ActionId);
					buttonIntent.PutExtra("IsDefaultAction", isDefaultAction);
					buttonIntent.PutExtra("IsDismissAction", false);
					// The request code is the current tick count cut down to an int. UpdateCurrent
					// swaps in the new extras when a matching pending intent already exists.
					var buttonPendingIntent = PendingIntent.GetBroadcast(mActivity, (int)DateTime.Now.Ticks, buttonIntent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

					// If several actions share the default id, the last one becomes the body tap
					// target.
					if (isDefaultAction)
					{
						// To expand the notification after press on the notification
						builder.SetContentIntent(buttonPendingIntent);
					}

					notificationBuilder.AddAction(Resource.Drawable.icon, action.Title, buttonPendingIntent);
				}
			}

			var notificationManager = mActivity.GetSystemService(Context.NotificationService) as NotificationManager;
			// Posting again with the same NotificationIntId replaces the notification already
			// shown under that id.
			notificationManager.Notify(props.NotificationIntId, notificationBuilder.Build());
		}


		public static void CreateNotificationChannel()
		{
			// Notification channels exist only from API 26 (O), so earlier versions skip this
			// step.
			if (Build.VERSION.SdkInt < BuildVersionCodes.O)
			{
				return;
			}

			var mActivity = MainActivity.Instance;

			string name = "Local Notifications";
			string description = "Upload Notifications";

			// This id must match the channel id passed to the builder in createNotification.
			var channel = new Android.App.NotificationChannel("com.miteren.SOMHorizon", name, NotificationImportance.Default)
			{
				Description = description
			};

			var notificationManager = (Android.App.NotificationManager)mActivity.GetSystemService(Context.NotificationService);
			notificationManager.CreateNotificationChannel(channel);
		}

		// Broadcast reciever to detect the notification buttons being pressed
		[BroadcastReceiver(Enabled = true, Exported = false)]
		public class NotificationBaarButtonBroadcastReceiver : BroadcastReceiver
		{
			public override void OnReceive(Context context, Intent intent)
			{
				// A null intent is ignored. Missing extras come through as null strings or false.
				if (intent != null)
				{

					// Handle the notification button response
					SOMEnterprise.Notification.HandleNotificationResponse(new SOMobileEnterpriseNotification.NotificationResponse
					{
						ActionSetId = intent.GetStringExtra("ActionSetId"),
						ActionId = intent.GetStringExtra("ActionId"),
						isDefaultAction = intent.GetBooleanExtra("IsDefaultAction", false),
						isDismissAction = intent.GetBooleanExtra("IsDismissAction", false),
					});
				}
			}
		}
	}
}
