/*
 * Carries the details of one toolbar action (action definition, function and module ids, menu
 * context, pressed item, online flag and an optional screenshot) and makes them
 * binary-serializable through ISerializable. GetObjectData stores each field under a key equal to
 * its field name, and the protected constructor reads the same keys back, so the two lists must
 * change together; a key that is read but was never written makes SerializationInfo throw. After
 * construction only FunctionId and ModuleId can change; all other values are readonly.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.Common
{
    /// <summary>
    /// This class is used to transport data about an action of the user between the framework and a module.
    /// </summary>
    [Serializable]
    public class GuiToolbarAction : IGuiToolbarAction, ISerializable
    {
        private readonly string _ActionDefinition;
        /// <summary>
        /// These two fields are not readonly because the FunctionId and ModuleId setters can
        /// overwrite them after construction.
        /// </summary>
        private int _FunctionId;
        private string _ModuleId;
        private readonly string _RootMenu;
        private readonly string _CurrentlyDisplayedMenu;
        private readonly string _ToolbarName;
        private readonly string _PressedToolbarItem;
        /// <summary>
        /// May be null; the constructor keeps the caller's Bitmap reference rather than a copy, so
        /// the caller and this object share it.
        /// </summary>
        private readonly Bitmap _Screenshot;
        private readonly bool _IsOnline;

        public GuiToolbarAction(string actionDefinition, int functionId, string moduleId, string rootMenu, string currentlyDisplayedMenu, string toolbarName, string pressedToolbarItem, bool isOnline, Bitmap screenshot)
        {
            _ActionDefinition = actionDefinition;
            _FunctionId = functionId;
            _ModuleId = moduleId;
            _RootMenu = rootMenu;
            _CurrentlyDisplayedMenu = currentlyDisplayedMenu;
            _ToolbarName = toolbarName;
            _PressedToolbarItem = pressedToolbarItem;
            _IsOnline = isOnline;
            _Screenshot = screenshot;
        }

        /// <summary>
        /// Create an instance by serialization
        /// </summary>
        /// <param name="info">see base class</param>
        /// <param name="context">see base class</param>
        protected GuiToolbarAction(SerializationInfo info, StreamingContext context)
        {
            // Rejects a missing info before any key is read.
            if (info == null)
                throw new ArgumentNullException("info");

            _ActionDefinition = info.GetString("_ActionDefinition");
            _FunctionId = info.GetInt32("_FunctionId");
            _ModuleId = info.GetString("_ModuleId");
            _RootMenu = info.GetString("_RootMenu");
            _CurrentlyDisplayedMenu = info.GetString("_CurrentlyDisplayedMenu");
            _ToolbarName = info.GetString("_ToolbarName");
            _PressedToolbarItem = info.GetString("_PressedToolbarItem");
            _IsOnline = info.GetBoolean("_IsOnline");

            // create new bitmap if screenshot access possible
            _Screenshot = null;
            // The screenshot was stored with declared type Image, so it is read back as Image; a
            // null written by GetObjectData comes back as null and leaves _Screenshot null.
            object readObject = info.GetValue("_Screenshot", typeof(Image));
            if (readObject != null)
            {
                Image im = (Image)readObject;
                // Copies the read image into a new Bitmap and disposes the read one, so this
                // instance holds only its own copy.
                _Screenshot = new Bitmap(im);
                im.Dispose();
            }
        }

        public string ActionDefinition
        {
            get { return _ActionDefinition; }
        }

        public int FunctionId
        {
            get { return _FunctionId; }
            set { _FunctionId = value; }
        }

        public string ModuleId
        {
            get { return _ModuleId; }
            set { _ModuleId = value; }
        }

        public string RootMenu
        {
            get { return _RootMenu; }
        }

        public string CurrentlyDisplayedMenu
        {
            get { return _CurrentlyDisplayedMenu; }
        }

        public string ToolbarName
        {
            get { return _ToolbarName; }
        }

        public string PressedToolbarItem
        {
            get { return _PressedToolbarItem; }
        }

        public bool IsOnline
        {
            get { return _IsOnline; }
        }

        public Bitmap Screenshot
        {
            get { return _Screenshot; }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
                throw new ArgumentNullException("info");

            info.AddValue("_ActionDefinition", _ActionDefinition, typeof(string));
            // Int32 and Boolean values use the typed AddValue overloads, matching GetInt32 and
            // GetBoolean on read.
            info.AddValue("_FunctionId", _FunctionId);
            info.AddValue("_ModuleId", _ModuleId, typeof(string));
            info.AddValue("_RootMenu", _RootMenu, typeof(string));
            info.AddValue("_CurrentlyDisplayedMenu", _CurrentlyDisplayedMenu, typeof(string));
            info.AddValue("_ToolbarName", _ToolbarName, typeof(string));
            info.AddValue("_PressedToolbarItem", _PressedToolbarItem, typeof(string));
            info.AddValue("_IsOnline", _IsOnline);
            // Declared as Image so the constructor's GetValue with typeof(Image) matches; null is
            // written when there is no screenshot.
            info.AddValue("_Screenshot", _Screenshot, typeof(Image));
        }
    }
}
