/*
 * Stand-in for the CLI UNO bridge (cli_basetypes, cli_uretypes, cli_oootypes, cli_cppuhelper),
 * which no package registry serves: the types and members that OpenOfficeWriter.cs names, and no
 * others. Writer.cs behind them is a plain stand-in of Writer.
 */
using System;

namespace uno
{
    /// <summary>A UNO value together with its type.</summary>
    public struct Any
    {
        private readonly Type type;
        private readonly object value;

        public Any(object value) : this(value == null ? typeof(void) : value.GetType(), value)
        {
        }

        public Any(Type type, object value)
        {
            this.type = type;
            this.value = value;
        }

        public Type Type { get { return type; } }

        public object Value { get { return value; } }
    }
}

namespace unoidl.com.sun.star.uno
{
    public interface XComponentContext
    {
        unoidl.com.sun.star.lang.XMultiComponentFactory getServiceManager();
    }
}

namespace unoidl.com.sun.star.lang
{
    public interface XComponent
    {
    }

    public interface XMultiServiceFactory
    {
        object createInstance(string serviceName);
    }

    public interface XMultiComponentFactory
    {
        object createInstanceWithContext(string serviceName, unoidl.com.sun.star.uno.XComponentContext context);
    }

    public interface XServiceInfo
    {
        bool supportsService(string serviceName);
    }
}

namespace unoidl.com.sun.star.beans
{
    public class PropertyValue
    {
        public string Name;
        public global::uno.Any Value;
    }

    public class Property
    {
        public string Name;
        public Type Type;
        public short Attributes;
    }

    public interface XPropertySetInfo
    {
        Property[] getProperties();
    }

    public interface XPropertySet
    {
        XPropertySetInfo getPropertySetInfo();
        global::uno.Any getPropertyValue(string name);
        void setPropertyValue(string name, global::uno.Any value);
    }
}

namespace unoidl.com.sun.star.container
{
    using Any = global::uno.Any;

    public interface XEnumeration
    {
        bool hasMoreElements();
        Any nextElement();
    }

    public interface XEnumerationAccess
    {
        XEnumeration createEnumeration();
    }

    public interface XNameAccess
    {
        Any getByName(string name);
        string[] getElementNames();
        bool hasByName(string name);
    }

    public interface XNameContainer : XNameAccess
    {
        void insertByName(string name, Any element);
    }
}

namespace unoidl.com.sun.star.frame
{
    using unoidl.com.sun.star.beans;
    using unoidl.com.sun.star.lang;

    public interface XComponentLoader
    {
        XComponent loadComponentFromURL(string url, string targetFrameName, int searchFlags, PropertyValue[] arguments);
    }

    public interface XFrame
    {
        void activate();
    }

    public interface XController
    {
        XFrame getFrame();
    }

    public interface XModel
    {
        XController getCurrentController();
    }

    public interface XStorable
    {
        void storeAsURL(string url, PropertyValue[] arguments);
    }
}

namespace unoidl.com.sun.star.text
{
    using unoidl.com.sun.star.container;
    using unoidl.com.sun.star.table;

    public enum TextContentAnchorType
    {
        AS_CHARACTER
    }

    public interface XTextRange
    {
        XText getText();
        XTextRange getStart();
        string getString();
        void setString(string text);
    }

    public interface XTextCursor : XTextRange
    {
        void gotoRange(XTextRange range, bool expand);
    }

    public interface XTextViewCursor : XTextCursor
    {
    }

    public interface XTextViewCursorSupplier
    {
        XTextViewCursor getViewCursor();
    }

    public interface XSimpleText : XTextRange
    {
        XTextCursor createTextCursor();
    }

    public interface XTextContent
    {
        XTextRange getAnchor();
    }

    public interface XText : XSimpleText
    {
        void insertTextContent(XTextRange range, XTextContent content, bool absorb);
    }

    public interface XTextDocument
    {
        XText getText();
    }

    public interface XTextField : XTextContent
    {
    }

    public interface XTextFieldsSupplier
    {
        XNameAccess getTextFieldMasters();
        XEnumerationAccess getTextFields();
    }

    public interface XTextTable : XTextContent
    {
        string[] getCellNames();
        XCell getCellByName(string cellName);
        XTableRows getRows();
        XTableColumns getColumns();
    }

    public interface XTextTablesSupplier
    {
        XNameAccess getTextTables();
    }
}

namespace unoidl.com.sun.star.table
{
    public interface XCell
    {
    }

    public interface XCellRange
    {
        XCell getCellByPosition(int column, int row);
    }

    public interface XTableRows
    {
        int getCount();
        void insertByIndex(int index, int count);
        void removeByIndex(int index, int count);
    }

    public interface XTableColumns
    {
        int getCount();
    }
}

namespace unoidl.com.sun.star.style
{
    using unoidl.com.sun.star.container;

    public interface XStyle
    {
    }

    public interface XStyleFamiliesSupplier
    {
        XNameAccess getStyleFamilies();
    }
}

namespace unoidl.com.sun.star.util
{
    using unoidl.com.sun.star.beans;

    public interface XSearchDescriptor : XPropertySet
    {
        void setSearchString(string searchString);
    }

    public interface XReplaceDescriptor : XSearchDescriptor
    {
        void setReplaceString(string replaceString);
    }

    public interface XReplaceable
    {
        XReplaceDescriptor createReplaceDescriptor();
        int replaceAll(XSearchDescriptor descriptor);
    }
}

namespace unoidl.com.sun.star.ucb
{
    public interface XFileIdentifierConverter
    {
        string getFileURLFromSystemPath(string basePath, string systemPath);
        string getSystemPathFromFileURL(string url);
    }
}

namespace unoidl.com.sun.star.awt
{
    public struct Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}

namespace uno.util
{
    public static class Bootstrap
    {
        /// <summary>Starts the office program (here its stand-in, Writer.cs) and connects to it.</summary>
        public static unoidl.com.sun.star.uno.XComponentContext bootstrap()
        {
            // Returns an in-process Context without starting anything, whereas the real bootstrap
            // starts the office program and connects to it over the bridge.
            return new CliUno.Context();
        }
    }
}
