// Stand-in for Add-in Express's AddinExpress.MSO, with only the members that the add-in and the
// stand-in Outlook host use. This file holds the small shared types: enums, event args, delegates
// and the two Office ribbon interfaces.

using System;

namespace AddinExpress.MSO
{
    /// <summary>Office applications an add-in module supports. Flags, as a module may serve several.</summary>
    [Flags]
    public enum ADXOfficeHostApp
    {
        ohaOutlook = 1,
    }

    /// <summary>
    /// The Office ribbons a ribbon control appears on. Flags, so one control can be on several;
    /// ADXAddinModule maps each to the ribbon ID Office passes to GetCustomUI.
    /// </summary>
    [Flags]
    public enum ADXRibbons
    {
        msrOutlookExplorer = 1,
        msrOutlookMailRead = 2,
    }

    /// <summary>Button size. Regular is the default the designer leaves out.</summary>
    public enum ADXRibbonXControlSize
    {
        RibbonControlSizeRegular = 0,
        RibbonControlSizeLarge = 1,
    }

    /// <summary>Which property of a ribbon control PropertyChanging is about.</summary>
    public enum ADXRibbonControlPropertyType
    {
        Visible,
        Enabled,
    }

    /// <summary>The control Office passes to ribbon callbacks.</summary>
    public interface IRibbonControl
    {
        string Id { get; }

        /// <summary>The Outlook window (Explorer or Inspector) the control was used in.</summary>
        object Context { get; }
    }

    /// <summary>The loaded ribbon, which controls ask to query their state again.</summary>
    public interface IRibbonUI
    {
        void InvalidateControl(string controlID);
    }

    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error)
        {
            ADXError = error;
        }

        /// <summary>The exception that escaped an add-in event handler.</summary>
        public Exception ADXError { get; }

        /// <summary>Set by the handler to stop the module from reporting the error itself.</summary>
        public bool Handled { get; set; }
    }

    public class ADXRibbonBeforeLoadEventArgs : EventArgs
    {
        public ADXRibbonBeforeLoadEventArgs(string ribbonId, string xml)
        {
            RibbonId = ribbonId;
            Xml = xml;
        }

        public string RibbonId { get; }

        /// <summary>Settable, so a handler can change the markup Office loads.</summary>
        public string Xml { get; set; }
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object value)
        {
            PropertyType = propertyType;
            Value = value;
        }

        public ADXRibbonControlPropertyType PropertyType { get; }

        /// <summary>The value the property is about to take.</summary>
        public object Value { get; }
    }

    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);

    public delegate void ADXRibbonBeforeCreate_EventHandler(object sender, string ribbonId);

    public delegate void ADXRibbonBeforeLoad_EventHandler(object sender, ADXRibbonBeforeLoadEventArgs e);

    public delegate void ADXRibbonLoaded_EventHandler(object sender, IRibbonUI ribbon);

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
}
