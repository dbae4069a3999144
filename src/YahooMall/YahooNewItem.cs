/*
 * Declares plain data classes built from public fields that describe a new item and an item page
 * proposal. YahooNewItem nests a cluster, merchandise entries, a warranty, copy blocks and image
 * groups. None of the classes has logic beyond defaults set by field initializers and the
 * ItemPageProposal constructor, so a new object already carries those values, and callers assign
 * only what differs.
 */
using System;
using System.Security.Cryptography;
using System.Web.Script.Serialization;

namespace UnionMallSync.YahooMall
{
    public class YahooNewItem
    {
        public Cluster cluster;
        public Merchandises[] merchandises;
        public Warranty warranty;
        public Copywriter[] copywriter;
        public ImageGroups[] imageGroups;
    }

    public class Cluster
    {
        public int id;
        /// <summary>
        /// firstLayerAttr wraps each value in a Value object, while attrs uses Attr1 with plain
        /// strings, so the two lists serialize to different shapes.
        /// </summary>
        public Attr firstLayerAttr;
        public Attr1[] attrs;
    }

    public class Attr
    {
        public string name;
        public Value[] values;
    }

    public class Value
    {
        public string value;
    }

    public class Attr1
    {
        public string name;
        public string[] values;
    }

    public class Merchandises
    {
        public int quantity;
        public int imgagegroup;
        public string pn;
        public string barcode;
        public string firstlayerclusterattrvalue;
    }

    public class Warranty
    {
        public int period;
        public int scope;
    }

    public class ImageGroups
    {
        public Images[] images;
        /// <summary>
        /// Every new group starts with id 1, so groups built without setting id share the same id.
        /// </summary>
        public int id = 1;
    }

    public class Images
    {
        public string name;
        public int order;
    }

    public class Copywriter
    {
        public string title;
        public Titlestyle titlestyle;
        public Descstyle descstyle;
        public string desc;
        public string imageSource;
        public string imagealign;
        public int layout;
    }

    public class Titlestyle
    {
        public string Align;
        public string Color;
        public string Size;
        public bool IsBold;
    }

    public class Descstyle
    {
        public string Align;
        public string Color;
        public string Size;
        public bool IsBold;
    }

    public class Category
    {
        public int sub;
        public string subname;
        public int parent;
        public string parentname;
        public int child;
        public string childname;
    }

    public class ItemPageProposal
    {
        public int proposalID;
        public string proposalDueDate;
        public int proposeSub;
        public int productCategoryId;
        public int itemCategoryID;
        public int merchandiseSpecType;
        public int deliverType;
        public Deliveryinfo deliveryinfo;
        public string name;
        public string seourl;
        public string desc;
        public string title;
        public string brand;
        public string model;
        public string startdate;
        public string enddate;
        public Volumeinfo volumeinfo;
        public bool largevolume;
        public bool needrecycle;
        public bool needinstall;
        public bool gift;
        public bool fclforsale;
        public int qtyperbox;
        public int suggestedprice;
        public int price;
        public int cost;
        public int safetystock;
        public int purchaselimit;
        public bool validperiod;
        public int preservedays;
        public int classclass;

        /// <summary>
        /// Fields not assigned here keep their type defaults (0, false or null), so model is the
        /// only empty string while name, title, desc and the other strings stay null.
        /// </summary>
        public ItemPageProposal()
        {
            deliverType = 2;
            brand = "SELBEVO";
            model = "";
            // Uses local time to the minute, with seconds dropped. In a custom format, ':' is the
            // current culture's time separator.
            startdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            // Reads DateTime.Now a second time, so the value is three years after a moment
            // slightly later than startdate. Both values are fixed when the object is built, not
            // when it is sent.
            enddate = DateTime.Now.AddYears(3).ToString("yyyy-MM-dd HH:mm");
            safetystock = 1;
            purchaselimit = 5;
        }
    }

    public class Deliveryinfo
    {
        public int type;
        public string shipdate;
        public int dayship;
    }

    public class Volumeinfo
    {
        /// <summary>
        /// Every new instance starts with these measurements. The code states no units for them.
        /// </summary>
        public decimal length = 28;
        public decimal width = 16;
        public decimal height = 3;
        public int weight = 200;
    }

    public class imgJson
    {
        public string name;
        public string content;
        public int type = 1;
    }
}
