/*
 * Link status and line type enums, each tied to a type converter that TypeDescriptor uses for
 * string conversion, such as in property grids.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows;


namespace DrameNo
{
    [TypeConverterAttribute(typeof(LinkStatusEnumConverter))]
    public enum LinkStatusEnum
    {
        /// <summary>
        /// Values are implicit from 0 in declaration order, so reordering changes stored numbers.
        /// </summary>
        CONNECTED,
        CONNECTING,
        ERROR,
        IDLE,
        READY
    }

    [TypeConverterAttribute(typeof(LinkTypeEnumConverter))]
    public enum LineTypeEnum
    {
        TCPIP,
        P66_DIALUP,
        ARGENT,
        P66_LEASED,
        TCPIP_SSL,
        X25,
        HAYES_ASYNC,
        LAPB,
        INTRALINK_DIALUP,
        HOSTEM,
        UNKNOWN

    }
}
