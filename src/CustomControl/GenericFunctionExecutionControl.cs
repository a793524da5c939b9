/*
 * Wraps a single button that starts a device function through an IPlugin, configured by an XML
 * init string passed to Connect. Connect looks up the function's info, optionally subscribes to a
 * parameter reference, and hooks plugin and function events. Each handler first moves itself onto
 * the UI thread, then updates shared state. The latest subscribed value is passed on each click,
 * and _FunctionIds tracks the runs started here. Disconnect unhooks events and raises
 * OnDisconnected, either at once or after the plugin confirms the unsubscription.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
	/// <summary>
	/// Summary description for GenericFunctionExecutionControl.
	/// </summary>
	public class GenericFunctionExecutionControl : System.Windows.Forms.UserControl, IPluginConnector
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private IPlugin _Plugin;
		private string _FunctionName;
		/// <summary>
		/// Ids returned by StartFunction for runs started by this control; an id leaves the list
		/// when its start fails or its run finishes.
		/// </summary>
		private ArrayList _FunctionIds;
		private IDtmFunction _FunctionInfo;

		private string _FunctionParametersRef;
		/// <summary>
		/// Id returned by Subscribe, used to pick this control's notifications out of the plugin's
		/// shared subscription events.
		/// </summary>
		private int _FunctionParametersId;
		/// <summary>
		/// Latest value received for the subscribed reference; while null, the function is started
		/// without parameters.
		/// </summary>
		private object _FunctionParameters;

		private PluginEvents.OnFunctionStartedHandler OnFunctionStartedDelegate;
		private PluginEvents.OnFunctionFinishedHandler OnFunctionFinishedDelegate;
		private EventHandler OnFunctionChangedDelegate;

		private System.Windows.Forms.Button buttonStartFunction;

		private PluginEvents.OnSubscribedHandler OnSubscribedDelegate;
		private PluginEvents.OnUnsubscribedHandler OnUnsubscribedDelegate;
		private PluginEvents.OnUpdateHandler OnUpdateDelegate;

		/// <summary>
		/// Makes a second Connect throw and makes Disconnect do nothing when not connected.
		/// </summary>
		private bool _connected;
		public event EventHandler OnDisconnected;
		public event EventHandler HidePlugin;
		public event EventHandler ShowPlugin;

		public GenericFunctionExecutionControl()
		{
			InitializeComponent();
			OnFunctionStartedDelegate = new PluginEvents.OnFunctionStartedHandler(OnFunctionStartedMethod);
			OnFunctionFinishedDelegate = new PluginEvents.OnFunctionFinishedHandler(OnFunctionFinishedMethod);
			OnFunctionChangedDelegate = new EventHandler(OnFunctionChangedMethod);

			OnSubscribedDelegate = new PluginEvents.OnSubscribedHandler(OnSubscribedMethod);
			OnUnsubscribedDelegate = new PluginEvents.OnUnsubscribedHandler(OnUnsubscribedMethod);
			OnUpdateDelegate = new PluginEvents.OnUpdateHandler(OnUpdateMethod);

			_FunctionIds = new ArrayList();
			_FunctionParameters = null;
			_connected = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.buttonStartFunction = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.buttonStartFunction.Dock = System.Windows.Forms.DockStyle.Top;
			this.buttonStartFunction.Enabled = false;
			this.buttonStartFunction.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.buttonStartFunction.Location = new System.Drawing.Point(3, 3);
			this.buttonStartFunction.Name = "buttonStartFunction";
			this.buttonStartFunction.Size = new System.Drawing.Size(170, 26);
			this.buttonStartFunction.TabIndex = 0;
			this.buttonStartFunction.Text = "Start function";
			this.buttonStartFunction.Click += new System.EventHandler(this.buttonStartFunction_Click);
            this.Controls.Add(this.buttonStartFunction);

            this.DockPadding.All = 3;
            this.Name = "GenericFunctionExecutionControl";
            this.Size = new System.Drawing.Size(176, 32);
            this.ResumeLayout(false);

		}
		#endregion

		//IPluginConnector methods
		public void Connect(IPlugin plugin, string initString)
		{
			if(_connected)
			{
				throw new Exception("GenericFunctionExecutionControl "+initString+" is already connetced");
			}
			_connected = true;
			_Plugin = plugin;
			_FunctionParameters = null;
			XmlDocument initData = new XmlDocument();
			try
			{
				// Parses the init string, for example <Init FunctionName="F1"
				// FunctionParameters="P1"/>. Only the root element's attributes are read, and any
				// other attribute name throws, which the catch below wraps together with the full
				// string.
				initData.InnerXml = initString;
				_FunctionName = "";
				_FunctionParametersRef = "";
				for(int i=0; i<initData.DocumentElement.Attributes.Count; i++)
				{
					XmlAttribute initAttribute = initData.DocumentElement.Attributes[i];
					switch(initAttribute.Name)
					{
						case "FunctionName":
							_FunctionName = initAttribute.Value;
							break;
						case "FunctionParameters":
							_FunctionParametersRef = initAttribute.Value;
							break;
						default:
							throw new Exception("unknown configuration "+initAttribute.Name+" in initial string: "+initString);
					}
				}
			}
			catch(Exception e)
			{
				_connected = false;
				throw new Exception("Initial string for the GenericFunctionExecutionControl is wrong: "+initString, e);
			}


			_FunctionInfo = _Plugin.FunctionInfo(_FunctionName);
			_FunctionInfo.FunctionChanged += OnFunctionChangedDelegate;

			// Handlers are attached before Subscribe so that replies for the new subscription
			// cannot arrive unhandled; without the FunctionParameters attribute no subscription is
			// made.
			if(_FunctionParametersRef != String.Empty)
			{
				_Plugin.OnSubscribed += OnSubscribedDelegate;
				_Plugin.OnUpdate += OnUpdateDelegate;
				_Plugin.OnUnsubscribed += OnUnsubscribedDelegate;

				_FunctionParametersId = _Plugin.Subscribe(new ClientSubscription[]{new ClientSubscription(_FunctionParametersRef, 0)});
				_Plugin.ConfirmID(_FunctionParametersId);

			}
			_Plugin.OnFunctionStarted += OnFunctionStartedDelegate;
			_Plugin.OnFunctionFinished += OnFunctionFinishedDelegate;


			// Copies the function's current text, enabled state and visibility onto the button, so
			// it is correct before any FunctionChanged event arrives.
			this.OnFunctionChangedMethod(null, null);
		}

		public void Disconnect()
		{
			if(_connected)
			{
				_connected = false;

				_Plugin.OnFunctionStarted -= OnFunctionStartedDelegate;
				_Plugin.OnFunctionFinished -= OnFunctionFinishedDelegate;
				_FunctionInfo.FunctionChanged -= OnFunctionChangedDelegate;

			
				// With a subscription, OnDisconnected is deferred until OnUnsubscribedMethod sees
				// the plugin report the unsubscription; otherwise it is raised here at once.
				if(_FunctionParametersRef != String.Empty)
				{
					_Plugin.Unsubscribe(_FunctionParametersId);
				}else
				{
					if(OnDisconnected != null) OnDisconnected(this, null);
				}
			}
		}

		private void buttonStartFunction_Click(object sender, System.EventArgs e)
		{
			// _Plugin stays null until Connect, so a click before that does nothing.
			if(_Plugin != null)
			{
				int functionId;
				if(_FunctionParameters==null)
				{
					functionId = _Plugin.StartFunction(_FunctionName);
					_Plugin.ConfirmID(functionId);
				}else
				{
					functionId = _Plugin.StartFunction(_FunctionName, _FunctionParameters);
					_Plugin.ConfirmID(functionId);
				}
				// Recording the id lets the started and finished handlers ignore ids that are not
				// in this list.
				_FunctionIds.Add(functionId);
			}
		}

		private void OnFunctionStartedMethod(int functionId, bool success)
		{
			// Plugin events may arrive on another thread, so the handler re-invokes itself
			// synchronously on the UI thread, where _FunctionIds is read and changed; the other
			// handlers follow the same pattern.
			if(this.InvokeRequired)
			{
				this.Invoke(OnFunctionStartedDelegate, new object[]{functionId, success});
			}else
			{
				if(_FunctionIds.Contains(functionId))
				{
					// After a successful start the id stays in the list until
					// OnFunctionFinishedMethod removes it.
					if(!success) _FunctionIds.Remove(functionId);
				}
			}
		}

		private void OnFunctionFinishedMethod(int functionId, bool success)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(OnFunctionFinishedDelegate, new object[]{functionId, success});
			}else
			{
				if(_FunctionIds.Contains(functionId))
				{
					_FunctionIds.Remove(functionId);
				}
			}
		}

		private void OnFunctionChangedMethod(object sender, EventArgs args)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(OnFunctionChangedDelegate, new object[]{null,null});
			}else
			{
				buttonStartFunction.Text = _FunctionInfo.Text;
				buttonStartFunction.Enabled = _FunctionInfo.IsEnabled;
				// Show or HidePlugin is raised only when visibility actually differs from the
				// button's, before Visible is updated, so repeated events with the same state do
				// not notify the host again.
				if(buttonStartFunction.Visible != _FunctionInfo.IsVisible)
				{
					if(_FunctionInfo.IsVisible)
					{
						if(ShowPlugin != null) ShowPlugin(this, null);
					}else
					{
						if(HidePlugin != null) HidePlugin(this, null);
					}
					buttonStartFunction.Visible = _FunctionInfo.IsVisible;
				}
			}
		}


		private void OnSubscribedMethod(int subscriptionId, bool success)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(OnSubscribedDelegate, new object[]{subscriptionId, success});
			}else
			{
				// A failed subscription throws on the UI thread; failures for other subscription
				// ids are ignored.
				if(subscriptionId == _FunctionParametersId && !success)
				{
					throw new Exception("Cannot observe "+_FunctionParametersRef);
				}
			}
		}

		private void OnUpdateMethod(int subscriptionId, int objectId, object functionParameters)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(OnUpdateDelegate, new object[]{subscriptionId, objectId, functionParameters});
			}else
			{
				// Only updates for object 0 of this subscription are kept; each replaces the
				// previous value and takes effect on the next click.
				if (subscriptionId == _FunctionParametersId && objectId == 0)
				{
					_FunctionParameters = functionParameters;
				}
			}
		}

		private void OnUnsubscribedMethod(int subscriptionId, bool success)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(OnUnsubscribedDelegate, new object[]{subscriptionId, success});
			}else
			{
				// Subscription handlers are detached only here, after the unsubscription is
				// reported, so that this final notification still arrives; the success flag is not
				// checked.
				if(subscriptionId == _FunctionParametersId)
				{
					_Plugin.OnSubscribed -= OnSubscribedDelegate;
					_Plugin.OnUpdate -= OnUpdateDelegate;
					_Plugin.OnUnsubscribed -= OnUnsubscribedDelegate;

					if (OnDisconnected != null) OnDisconnected(this, null);
				}
			}
		}
	}
}
