/*
 * Defines the JSON shapes for drawn lines that are exchanged with the whiteboard server. Outgoing
 * strokes are built from screen points by DrawLineRequestData and serialized by hand through its
 * ToJsonString and each point's ToJsonString. Incoming lines are mapped onto
 * DrawLineResponseData's data-contract members. A point with width 0 marks the end of a line in
 * both directions: the request constructor writes it and IsLineEnd reads it.
 */
using VellaLix.Utils.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace VellaLix.Module.WebSocket
{
    [DataContract]
    public class DrawLineRequestData
    {
        [DataMember(IsRequired = false)]
        public int type { get; set; }

        [DataMember(IsRequired = false)]
        public WhiteboardPoint[] p { get; set; }

        /// <summary>
        /// Coordinates are truncated to int, so (12.8, 4.2) becomes (12, 4). The first point
        /// carries color and width when the color is non-empty. With isComplete, the last point's
        /// width is set to 0, which overrides that width when the stroke has a single point. An
        /// empty list leaves p null.
        /// </summary>
        public DrawLineRequestData(List<System.Windows.Point> pointList, bool isComplete, string color = "", int width = 0)
        {
            type = (int)WhiteboardCommandType.DRAW_LINE;
            List<WhiteboardPoint> wbPoints = new List<WhiteboardPoint>();
            if (pointList.Count > 0)
            {
                for (int i = 0; i < pointList.Count; i++)
                {
                    if (i == 0 && color != "")
                    {
                        wbPoints.Add(new WhiteboardPoint((int)pointList[i].X, (int)pointList[i].Y, color, width));
                    }
                    else
                    {
                        wbPoints.Add(new WhiteboardPoint((int)pointList[i].X, (int)pointList[i].Y));
                    }
                }

                if (isComplete)
                {
                    wbPoints[wbPoints.Count - 1].w = 0;
                }

                p = wbPoints.ToArray();
            }
        }

        /// <summary>
        /// Builds the JSON by hand so that each point leaves out the fields it has not set; two
        /// plain points give "p":[{"x":1,"y":2},{"x":3,"y":4}]. The trailing comma is trimmed, and
        /// a null p gives an empty array.
        /// </summary>
        public string ToJsonString()
        {
            string jsonStr = string.Format("{{\"type\":{0},\"p\":[", type);
            if (p != null)
            {
                foreach (WhiteboardPoint point in p)
                {
                    jsonStr += point.ToJsonString();
                    jsonStr += ",";
                }
                jsonStr = jsonStr.TrimEnd(',');
            }
            jsonStr += "]}";

            return jsonStr;
        }

     

    }

    [DataContract]
    public class DrawLineResponseData
    {
        [DataMember(IsRequired=false)]
        public int type { get; set; }

        [DataMember(IsRequired = false)]
        public string id { get; set; }

        [DataMember(IsRequired = false)]
        public int seq { get; set; }

        [DataMember(IsRequired = false)]
        public int c { get; set; }

        [DataMember(IsRequired = false)]
        public WhiteboardPoint[] p { get; set; }

        /// <summary>
        /// Takes color and width from the first point that has a color and a positive width.
        /// Otherwise it returns false with an empty color and width 0. Width 0 is the end marker
        /// and never counts.
        /// </summary>
        public bool IsColorAndWidthDefined(out string definedColor, out int definedWidth)
        {
            bool isDefined = false;
            definedColor = string.Empty;
            definedWidth = 0;
            if (p != null)
            {
                foreach (WhiteboardPoint point in p)
                {
                    if (point.c != null && point.w != null && point.w > 0)
                    {
                        definedColor = point.c;
                        definedWidth = (int)point.w;
                        isDefined = true;
                        break;
                    }
                }
            }

            return isDefined;
        }

        public bool IsLineEnd()
        {
            bool isEnd = false;
            // A message without points is no line end.
            if (p != null && p.Length > 0)
            {
                if (p[p.Length - 1].w != null && p[p.Length - 1].w == 0)
                {
                    isEnd = true;
                }
            }

            return isEnd;
        }

    }

    /// <summary>
    /// w is nullable so a point with no width can be told apart from the end marker 0.
    /// </summary>
    [DataContract]
    public class WhiteboardPoint
    {
        [DataMember(IsRequired = false)]
        public int x { get; set; }

        [DataMember(IsRequired = false)]
        public int y { get; set; }

        [DataMember(IsRequired = false)]
        public string c { get; set; }

        [DataMember(IsRequired = false)]
        public int? w { get; set; }


        public WhiteboardPoint() { }

        public WhiteboardPoint(int pointX, int pointY)
        {
            x = pointX;
            y = pointY;
            c = null;
            w = null;
        }

        public WhiteboardPoint(int pointX, int pointY, int width)
        {
            x = pointX;
            y = pointY;
            c = null;
            w = width;

        }

        public WhiteboardPoint(int pointX, int pointY, string color, int width)
        {
            x = pointX;
            y = pointY;
            c = color;
            w = width;

        }

        /// <summary>
        /// Writes one of three shapes: width only, color and width, or bare coordinates. A color
        /// without a width is written as bare coordinates.
        /// </summary>
        public string ToJsonString()
        {
            string jsonStr;

            if (c == null && w != null)
            {
                jsonStr = string.Format("{{\"x\":{0},\"y\":{1},\"w\":{2}}}",
                                                           x, y, w);
            }
            else if (c != null && w != null)
            {
                jsonStr = string.Format("{{\"x\":{0},\"y\":{1},\"c\":\"{2}\",\"w\":{3}}}",
                                                           x, y, c, w);
            }
            else
            {
                jsonStr = string.Format("{{\"x\":{0},\"y\":{1}}}",
                                                           x, y);
            }

            return jsonStr;
        }
    }






}
