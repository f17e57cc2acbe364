/*
 * Works out where each video tile of a call sits on screen, which key names the current layout,
 * which localized text describes an abnormal video state, and which remote tiles to redraw or
 * clear. GetLayoutMode builds a string key from the content-send flag, the content-receive flag,
 * the receive mode and gallery setting from DataManager, and mLayoutNumber. GetLayoutElemsPos
 * compares that key with mLayoutMode: on a match it reuses mlayoutAreaList as it stands, and
 * otherwise it clears and refills the list for the current mode. DrawRemoteVideoLayout only reads
 * mlayoutAreaList and returns at once while it is empty, so the list has to be built first.
 */
using GalaSoft.MvvmLight;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WinXYSDK;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Interop;


namespace NemoClient.ViewModel
{
    public partial class CallSessionViewModel : ViewModelBase
    {
        #region

        /// <summary>
        /// Returns the tile areas for the current layout as the shared mlayoutAreaList, so callers
        /// get the same list instance that later calls clear and refill. Areas use a 24-by-24 grid:
        /// in every area the first plus third value and the second plus fourth value are at most
        /// 24, so (0,0,24,24) spans the whole grid. The existing comments place (18,0,6,6) at the
        /// top right and (0,18,8,6) at the bottom left, so the first value is horizontal and the
        /// second vertical.
        /// </summary>
        private List<LayoutElemArea> GetLayoutElemsPos()
        {
            // When the stored mode key equals the key for the current layout number, the list is
            // returned without being rebuilt or cleared, and UpdateVideoGridLayout is not called
            // again.
            if (mLayoutMode == this.GetLayoutMode(mLayoutNumber))
            {
                return mlayoutAreaList;
            }
            // The list is emptied before any branch adds to it, so each rebuild holds only the
            // areas of one layout.
            this.mlayoutAreaList.Clear();
            // 16:9 is the ratio for layouts made of square cells (24x24, 18x18, 12x12, 8x8, 6x6).
            // Branches that use other cells call this again with 16/9 times the width-to-height
            // ratio of those cells: 24x18 gives 4/3, 24x12 gives 2 and 12x8 gives 3/2.
            this.UpdateVideoGridLayout(16.0f / 9.0f);

            // Content sending is checked first, then content receiving, and only then the camera
            // layouts, so a session flagged for both content cases is laid out as sending.
            if (mIsContentSendLayout)
            {
                // mLayoutNumber picks the arrangement. Zero, negative numbers and anything above 3
                // all fall through to the four-area default.
                switch (mLayoutNumber)
                {
                    case 1: 
            {
                mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                break;
            }
                    case 2: 
            {
                // Two 12x12 squares are centred horizontally at column 6 and stacked, so each
                // leaves a 6-unit margin at both sides.
                mlayoutAreaList.Add(new LayoutElemArea(6, 0, 12, 12));
                mlayoutAreaList.Add(new LayoutElemArea(6, 12, 12, 12));
                break;
            }
                    case 3: 
            {
                // One square sits halfway down the left half, at row 6, and the other two are
                // stacked in the right half.
                mlayoutAreaList.Add(new LayoutElemArea(0, 6, 12, 12));
                mlayoutAreaList.Add(new LayoutElemArea(12, 0, 12, 12));
                mlayoutAreaList.Add(new LayoutElemArea(12, 12, 12, 12));
                break;
            }
                    default:
                        // The default arrangement splits the grid into four 12x12 quadrants,
                        // ordered top left, bottom left, top right, bottom right.
                        log.Info("layout element number is " + mLayoutNumber);
                this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 12, 12));
                this.mlayoutAreaList.Add(new LayoutElemArea(0, 12, 12, 12));
                this.mlayoutAreaList.Add(new LayoutElemArea(12, 0, 12, 12));
                this.mlayoutAreaList.Add(new LayoutElemArea(12, 12, 12, 12));
                break;
                }
            }
            else if (mIsContentRecv)
            {
                // The receive mode is read again from DataManager on every rebuild, and
                // GetLayoutMode reads it the same way, so both use the same setting.
                UILayoutContentRecvMode recvMode = DataManager.GetInstance().ContentRecvLayoutMode;
                if (recvMode == UILayoutContentRecvMode.MULTI_PIC || recvMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY || recvMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                {
                    // The three multi-picture modes share the lecturer arrangements. The receive
                    // priority only changes whether the big area comes before or after its
                    // neighbouring small area in the list.
                    switch (mLayoutNumber)
                {
                    case 1: 
                {
                    this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                    break;
                }
                    case 2: 
                {
                    // 16/9 * 4/3 = 64/27, which matches the 24x18 big area and the 8x6 small areas
                    // used in this case.
                    this.UpdateVideoGridLayout(16.0f / 9.0f * 4.0f / 3.0f);
                    // With content priority the small area is first and the big one second;
                    // otherwise the big one comes first. Either way the list holds exactly two
                    // areas.
                    if (recvMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY) //内容大画面
                    {
                        //小的
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 18, 8, 6));
                        //大的
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 18));
                    }
                    else
                    {
                        //大的
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 18));

                        //小的
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 18, 8, 6));
                    }                    
                    break;
                }
                    case 3:
                    case 4:
                    {
                        // Layout numbers 3 and 4 both give four areas, the big top area and three
                        // 8x6 tiles along the bottom, with the same 64/27 ratio.
                        this.UpdateVideoGridLayout(16.0f / 9.0f * 4.0f / 3.0f);

                        // The bottom-left tile is always at index 0. With content priority the big
                        // area is at index 1 and the second bottom tile at index 2; otherwise
                        // those two are reversed.
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 18, 8, 6));  //小的（左下）
                        if (recvMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 18));  //大的（上面）
                            this.mlayoutAreaList.Add(new LayoutElemArea(8, 18, 8, 6));  //下2 计算机2画面
                        }
                        else
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(8, 18, 8, 6));  //下2 计算机2画面
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 18));  //大的（上面）
                        }                        
                        // The third bottom tile always comes last, at index 3, whatever the
                        // priority.
                        this.mlayoutAreaList.Add(new LayoutElemArea(16, 18, 8, 6));  //下3 电话接入的画面 中4

                        //如果分屏显示会场摄像头大画面
                        if (mBCameraMax)
                        {
                            // Exchanges whatever is at indices 0 and 1. With content priority that
                            // is the bottom-left tile and the big area, so afterwards the big area
                            // is first; without priority it exchanges the two left bottom tiles.
                            LayoutElemArea temp = this.mlayoutAreaList[0];
                            this.mlayoutAreaList[0] = this.mlayoutAreaList[1];
                            this.mlayoutAreaList[1] = temp;
                        }

                        break;
                    }
                    case 5:
                    {
                        // Five areas: the 18x18 big area starts at row 3, which centres it
                        // vertically (3 + 18 + 3 = 24), and four 6x6 tiles fill the right column
                        // from top to bottom.
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 0, 6, 6));  //小的（上右）

                        if (recvMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                        {
                            // With content priority the big area goes to index 1, ahead of the
                            // second right tile; otherwise it goes to index 2.
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 3, 18, 18));  //大的
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 6, 6, 6));  //右2 重选
                        }
                        else
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 6, 6, 6));  //右2 重选
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 3, 18, 18));  //大的
                        }                        
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 12, 6, 6));  //右3
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 18, 6, 6));  //右4

                        //如果分屏显示会场摄像头大画面
                        if (mBCameraMax)
                        {
                            // The same exchange of indices 0 and 1 as in the four-area case,
                            // applied to the five-area list.
                            LayoutElemArea temp = this.mlayoutAreaList[0];
                            this.mlayoutAreaList[0] = this.mlayoutAreaList[1];
                            this.mlayoutAreaList[1] = temp;
                        }

                        break;
                    }
                    default:
                    {
                        // Covers layout numbers 6 and above as well as zero and negatives. It
                        // always builds eight areas: the 18x18 big area at the top left, four
                        // right-column tiles and three bottom tiles.
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 0, 6, 6));  //原方案边框0排头像1（右上）

                        if (recvMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 18, 18));  //大的（左上）
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 6, 6, 6));  //原方案边框0排2(右2)
                        }
                        else
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 6, 6, 6));  //原方案边框0排2(右2)
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 18, 18));  //大的（左上）
                        }
                        
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 12, 6, 6));  //原方案边框排3（右3）
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 18, 6, 6));  //原方案边框排4（右4）
                        // The bottom row is added right to left, at columns 12, 6 and then 0, so
                        // list order runs against the screen order.
                        this.mlayoutAreaList.Add(new LayoutElemArea(12, 18, 6, 6));  //原方案边框0排1（下1）
                        this.mlayoutAreaList.Add(new LayoutElemArea(6, 18, 6, 6));  //原方案边框0排2（下2）
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 18, 6, 6));  //原方案边框0排3（下3）

                        //如果分屏显示会场摄像头大画面
                        if (mBCameraMax)
                        {
                            // The exchange only touches indices 0 and 1 of the eight-area list, so
                            // the right-column and bottom tiles keep their positions.
                            LayoutElemArea temp = this.mlayoutAreaList[0];
                            this.mlayoutAreaList[0] = this.mlayoutAreaList[1];
                            this.mlayoutAreaList[1] = temp;
                        }

                        break;
                    }
                    }
                }
                else if (recvMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                {
                    // The first area depends on the layout number alone: a 6x6 tile at the top
                    // right for 2, and otherwise a 3x3 area at the top-left corner.
                    if (mLayoutNumber == 2)
                    {
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 0, 6, 6));
                    }
                    else
                    {
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 3, 3));
                    }
                    // Layout number 1 yields two areas, the first one plus the full grid. Every
                    // other number yields three, adding a 6x6 tile at the top right. For 2 that
                    // tile is the same as the first area.
                    switch (mLayoutNumber)
                    {
                        case 1:
                    {
                        mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                        break;
                        }
                        default:
                    {
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                        this.mlayoutAreaList.Add(new LayoutElemArea(18, 0, 6, 6));
                        break;
                        }
                    }
                }
                else if (recvMode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // Always two areas, a 3x3 corner area and the full grid, whatever
                    // mLayoutNumber is.
                    this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 3, 3));
                    this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                }
                else
                {
                    // Apart from layout number 2, every layout here starts with a 3x3 corner area.
                    // Number 2 gets only the two half-height areas.
                    if (mLayoutNumber != 2)
                    {
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 3, 3));
                    }
                    switch (mLayoutNumber)
                    {
                    case 1: 
                        {
                        this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                            break;
                        }
                    default:
                        // 16/9 * 2 = 32/9, the ratio that goes with the 24x12 half-height areas
                        // added below.
                        this.UpdateVideoGridLayout(16.0f / 9.0f * 2.0f);
                        //遍历所有出布局信息的视频源，并且设置位置
                        if (mLayoutNumber == 2)
                        {
                            // For number 2 the lower half is at index 0 and the upper half at
                            // index 1.
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 12, 24, 12));

                            //加入local,作为第二个元素
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 12));
                        }
                        else
                        {
                            // For every number other than 1 and 2 the corner area comes first,
                            // then the upper half, then the lower half, so three areas in all.
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 12));

                            //加入local,作为第二个元素
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 12, 24, 12));
                        }                        
                        break;
                    }
                }
            }
            else  //摄像头布局
            {
                // The gallery flag decides between an equal-tile gallery and the lecturer
                // arrangement with one big area.
                if (DataManager.GetInstance().IsLayoutIsGalleryMode) //画廊模式布局
                {
                    switch (mLayoutNumber)
                    {
                        case 1:
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                            break;
                        }
                        case 2:
                        {
                            this.UpdateVideoGridLayout(16.0f / 9.0f * 2.0f);
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 12));

                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 12, 24, 12));
                            break;
                        }
                        case 3:
                        {
                            // Three 12x12 squares: top right first, then the left one halfway down
                            // at row 6, then bottom right.
                            mlayoutAreaList.Add(new LayoutElemArea(12, 0, 12, 12));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 6, 12, 12));
                            mlayoutAreaList.Add(new LayoutElemArea(12, 12, 12, 12));
                            break;
                        }
                        case 4:
                        {
                            // The four quadrants start with the top right, then top left, bottom
                            // left and bottom right.
                            mlayoutAreaList.Add(new LayoutElemArea(12, 0, 12, 12));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 0, 12, 12));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 12, 12, 12));
                            mlayoutAreaList.Add(new LayoutElemArea(12, 12, 12, 12));
                            break;
                        }
                        case 5: 
                        case 6:
                        {
                            // 16/9 * 3/2 = 8/3, which matches the 12x8 cells. Numbers 5 and 6 both
                            // get all six cells, two columns of three.
                            this.UpdateVideoGridLayout(16.0f / 9.0f * 3.0f / 2.0f);
                            mlayoutAreaList.Add(new LayoutElemArea(12, 0, 12, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 0, 12, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 8, 12, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 16, 12, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(12, 8, 12, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(12, 16, 12, 8));
                            break;
                        } 
                        // Number 7, numbers above 8, zero and negatives also land here and get a
                        // full 3x3 grid of nine 8x8 tiles. The order starts at the top right, then
                        // goes down the left and middle columns, then finishes the right column.
                        case 8:
                        default:
                        {
                            mlayoutAreaList.Add(new LayoutElemArea(16, 0, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 0, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 8, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(0, 16, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(8, 0, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(8, 8, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(8, 16, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(16, 8, 8, 8));
                            mlayoutAreaList.Add(new LayoutElemArea(16, 16, 8, 8));
                            break;
                        }
                    }
                }
                else  //讲座模式布局
                {
                    // The lecturer arrangements match the multi-picture receive ones, except that
                    // here numbers 9 and above, zero and negatives get the 3x3 grid rather than
                    // the eight-area arrangement.
                    switch (mLayoutNumber)
                    {
                        case 1:
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 24));
                            break;
                        }
                        case 2: 
                        case 3:
                        case 4:
                        {
                            // Numbers 2, 3 and 4 give the same four areas: a bottom-left tile at
                            // index 0, the 24x18 big area at index 1 and two more bottom tiles.
                            this.UpdateVideoGridLayout(16.0f / 9.0f * 4.0f / 3.0f);
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 18, 8, 6));  //小的（左1）
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 24, 18));  //大的（正中）
                            this.mlayoutAreaList.Add(new LayoutElemArea(8, 18, 8, 6));  //左2（中1）
                            this.mlayoutAreaList.Add(new LayoutElemArea(16, 18, 8, 6));  //左3（中3）

                            //如果分屏显示会场摄像头大画面
                            if (mBCameraMax)
                            {
                                // Because the big area sits at index 1 here, the exchange always
                                // moves it to index 0 and the bottom-left tile to index 1.
                                LayoutElemArea temp = this.mlayoutAreaList[0];
                                this.mlayoutAreaList[0] = this.mlayoutAreaList[1];
                                this.mlayoutAreaList[1] = temp;
                            }
                            break;
                        }
                        case 5:
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 0, 6, 6));
                            // The big area starts at row 3 so it is centred vertically next to the
                            // four-tile right column. The top-right tile is at index 0 and the big
                            // area at index 1.
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 3, 18, 18));  //大的（正中）
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 6, 6, 6));  //右2
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 12, 6, 6));  //右3
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 18, 6, 6));  //右4

                            //如果分屏显示会场摄像头大画面
                            if (mBCameraMax)
                            {
                                LayoutElemArea temp = this.mlayoutAreaList[0];
                                this.mlayoutAreaList[0] = this.mlayoutAreaList[1];
                                this.mlayoutAreaList[1] = temp;
                            }
                            break;
                        }
                        case 6:
                        case 7:
                        case 8:
                        {
                            // Eight areas for numbers 6 to 8: the top-right tile first, the 18x18
                            // big area at index 1, then the rest of the right column and the
                            // bottom row added right to left.
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 0, 6, 6));  //右1
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 18, 18));  //大的（正中）
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 6, 6, 6));  //右2
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 12, 6, 6));  //右3
                            this.mlayoutAreaList.Add(new LayoutElemArea(18, 18, 6, 6));  //右4
                            this.mlayoutAreaList.Add(new LayoutElemArea(12, 18, 6, 6));  //下1
                            this.mlayoutAreaList.Add(new LayoutElemArea(6, 18, 6, 6));  //下2
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 18, 6, 6));  //下3

                            //如果分屏显示会场摄像头大画面
                            if (mBCameraMax)
                            {
                                LayoutElemArea temp = this.mlayoutAreaList[0];
                                this.mlayoutAreaList[0] = this.mlayoutAreaList[1];
                                this.mlayoutAreaList[1] = temp;
                            }
                            break;
                        }
                        // Nine equal 8x8 tiles, in the same order as the gallery 3x3 grid.
                        default:
                        {
                            this.mlayoutAreaList.Add(new LayoutElemArea(16, 0, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 0, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 8, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(0, 16, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(8, 0, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(8, 8, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(8, 16, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(16, 8, 8, 8));
                            this.mlayoutAreaList.Add(new LayoutElemArea(16, 16, 8, 8));
                            break;
                        }
                    }
                }
            }

            // Every branch adds at least one area, so a rebuilt list is never empty.
            return this.mlayoutAreaList;
        }

        /// <summary>
        /// Maps a video state, and for muted video also the mute reason, to a localized string from
        /// the application resources. Application.FindResource throws when a key is missing, and
        /// the cast throws if the resource is not a string.
        /// </summary>
        private string GetUnusualVideoStateString(LayoutVideoStateManaged state, MuteReasonManaged videoMuteReason)
        {
            string stateString = string.Empty;
            switch (state)
            {
                case LayoutVideoStateManaged.LayoutVideoStateMute:
                    {
                        // The generic mute text is loaded first and then replaced when the reason
                        // is one of the four known ones; any other reason keeps the generic text.
                        stateString = (string)Application.Current.FindResource("layoutStateMute");
                        if (videoMuteReason == MuteReasonManaged.LocalUserMute)
                        {
                            stateString = (string)Application.Current.FindResource("layoutStateVideoMuteByUser");

                        }
                        else if (videoMuteReason == MuteReasonManaged.LocalBandwidthMute)
                        {
                            stateString = (string)Application.Current.FindResource("layoutStateVideoMuteByBwlimit");
                        }
                        else if (videoMuteReason == MuteReasonManaged.LocalStreamFlowErrorMute)
                        {
                            stateString = (string)Application.Current.FindResource("layoutStateVideoMuteByNoinput");//"收发故障";
                        }
                        else if (videoMuteReason == MuteReasonManaged.ConfMuteByConfManager)
                        {
                            stateString = (string)Application.Current.FindResource("layoutStateVideoMuteByConfmanager"); //"会议静音";
                        }
                        break;
                    }
                case LayoutVideoStateManaged.LayoutVideoStateRequesting:
                    stateString = (string)Application.Current.FindResource("layoutStateRequesting");//正在请求图像
                    break;
                // Bad network and bad-and-frozen video share one resource, so both show the same
                // text.
                case LayoutVideoStateManaged.LayoutVideoStateBad:
                    stateString = (string)Application.Current.FindResource("layoutStateNetBad"); //网络较差
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateBadAndFreezed:
                    stateString = (string)Application.Current.FindResource("layoutStateNetBad");
                    break;
                case LayoutVideoStateManaged.LayoutTelephonyState:
                    stateString = (string)Application.Current.FindResource("layoutStateTelephone"); //电话接入
                    break;
                case LayoutVideoStateManaged.LayoutAudioOnlyState:
                    stateString = (string)Application.Current.FindResource("layoutStateAudioOnly"); //音频会场
                    break;
                case LayoutVideoStateManaged.LayoutVideoStateDisplayFail:
                    stateString = (string)Application.Current.FindResource("layoutStateDisplayFail");
                    break;
                default:
                    // A state not listed here returns this fixed English text instead of a
                    // resource lookup.
                    stateString = "layout state unknown";
                    break;
            }
            return stateString;
        }

        /// <summary>
        /// Builds the key that GetLayoutElemsPos compares with mLayoutMode. Layout numbers that
        /// share the same area list share one key, so a change from 2 to 4 in lecturer mode leaves
        /// the key as "LecturerMode_2_3_4" and the list is not rebuilt.
        /// </summary>
        private string GetLayoutMode(int layoutNumber)
        {
            string layoutMode = string.Empty;
            if (this.mIsContentSendLayout)
            {
                // Send keys follow the send cases in GetLayoutElemsPos: "ContentSend_1" to
                // "ContentSend_3", and "ContentSend_default" for every other number.
                layoutMode = "ContentSend_";
                switch (layoutNumber)
                {
                    case 1:
                    case 2:
                    case 3:
                    {
                        layoutMode += layoutNumber.ToString();
                        break;
                    }
                    default:
                        layoutMode += "default";
                        break;
                }
            }
            else if (this.mIsContentRecv)
            {
                UILayoutContentRecvMode recvMode = DataManager.GetInstance().ContentRecvLayoutMode;
                layoutMode = "ContentRecv_";
                if (recvMode == UILayoutContentRecvMode.MULTI_PIC || recvMode == UILayoutContentRecvMode.MULTI_PIC_ACTIVE_HIGH_PRIORITY || recvMode == UILayoutContentRecvMode.MULTI_PIC_CONTENT_HIGH_PRIORITY)
                {
                    // This assignment replaces the "ContentRecv_" prefix, so multi-picture
                    // receiving produces the same "LecturerMode_" keys as the lecturer camera
                    // layout.
                    layoutMode = "LecturerMode_"; //以讲座模式为主
                    switch (layoutNumber)
                    {
                    case 1:
                       {
                        layoutMode += layoutNumber.ToString();
                        break;
                       }
                    case 2:
                    case 3:
                    case 4:
                    {
                        // Numbers 2, 3 and 4 share one key, as do 6, 7 and 8, matching the cases
                        // that build the same areas.
                        layoutMode += "2_3_4";
                        break;
                        }
                    case 5:
                       {
                        layoutMode += layoutNumber.ToString();
                        break;
                        }
                    case 6:
                    case 7:
                    case 8:
                        {
                        layoutMode += "6_7_8";
                        break;
                        }
                    default:
                        {
                        layoutMode += "default";
                        break;
                        }
                    }
                }
                else if (recvMode == UILayoutContentRecvMode.TWO_PIC_PIP)
                {
                    // Gives "ContentRecv_TWO_PIC_PIP_1" for number 1 and
                    // "ContentRecv_TWO_PIC_PIP_default" for any other; for example, number 3 gives
                    // the default key.
                    layoutMode += "TWO_PIC_PIP_";
                    switch (layoutNumber)
            {
                    case 1:
                        layoutMode += layoutNumber.ToString();
                break;
                    default:
                        layoutMode += "default";
                break;
            }
                }
                else if (recvMode == UILayoutContentRecvMode.CONTENT_ONLY)
                {
                    // One key for content-only receiving, whatever the layout number, since that
                    // layout never changes with the number.
                    layoutMode += "CONTENT_ONLY";
                }
                else
                {
                    // The remaining receive modes keep the plain prefix, giving "ContentRecv_1" or
                    // "ContentRecv_default".
                    switch (layoutNumber)
                    {
                        case 1:
                        layoutMode += layoutNumber.ToString();
                        break;
                    default:
                        layoutMode += "default";
                        break;
            }
        }
            }
            else  //摄像头布局
            {
                // The gallery flag is read from DataManager here as well as in GetLayoutElemsPos,
                // so the key and the area list follow the same setting.
                if (DataManager.GetInstance().IsLayoutIsGalleryMode) //画廊模式
                {
                    layoutMode = "GalleryMode_";
                    switch (layoutNumber)
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        {
                            layoutMode += layoutNumber.ToString();
                            break;
                        }
                        case 5:
                        case 6:
                        {
                            // Numbers 5 and 6 share "GalleryMode_5_6"; 7, 8 and every other number
                            // share "GalleryMode_default".
                            layoutMode += "5_6";
                            break;
                        }
                        default:
                        {
                            layoutMode += "default";
                            break;
                        }
                    }
                }
                else
                {
                    // Lecturer keys are "LecturerMode_1", "LecturerMode_2_3_4", "LecturerMode_5",
                    // "LecturerMode_6_7_8" or "LecturerMode_default".
                    layoutMode = "LecturerMode_"; //以讲座模式为主
                    switch (layoutNumber)
            {
                    case 1:
                        {
                            layoutMode += layoutNumber.ToString();
                        break;
                        }
                    case 2:
                    case 3:
                    case 4:
                        {
                            layoutMode += "2_3_4";
                        break;
                        }
                    case 5:
                        {
                            layoutMode += "5";
                        break;
                        }
                    case 6:
                    case 7:
                    case 8:
                        {
                            layoutMode += "6_7_8";
                        break;
                        }
                    default:
                        {
                            layoutMode += "default";
                        break;
                        }
                    }
                }

            }
            // The result is never empty, because every branch sets a prefix and appends a number,
            // a group name or "default".
            return layoutMode;
        }


        /// <summary>
        /// Redraws the remote tiles whose update flag is set, using the current area list and
        /// stream info, then clears the remote elements at the remaining indices.
        /// </summary>
        private void DrawRemoteVideoLayout()
        {
            // Nothing is drawn or cleared while the area list is empty or there is no stream
            // layout info; the call only logs and returns.
            if (this.mlayoutAreaList.Count <= 0 || this.mStreamInfo == null || this.mStreamInfo.layoutInfos == null || this.mStreamInfo.layoutInfos.Length == 0)
            {
                log.Info("---layout---: DrawRemoteVideoLayout layoutAreaList or layoutStreamInfo.layoutInfos not allow ");
                return;
            }
            int index;
            // The loop runs min(Count - 1, mLayoutNumber - 1) times. For example, with 4 areas,
            // mLayoutNumber 3 and 5 layout infos, it visits indices 0 and 1 and stops with index
            // at 2.
            for (index = 0; index < this.mlayoutAreaList.Count - 1 && index < mLayoutNumber - 1; index++)
        {
               // The update flags are offset by one, so mBUpdateList needs at least one more entry
               // than the number of loop passes. An element whose flag is false is left as it is
               // and is not cleared either.
               if(this.mBUpdateList[index+1])DrawRemoteVideoLayoutElem(index);
            }
            // Clearing starts where drawing stopped. In the example above it clears indices 2, 3
            // and 4; when index already reaches the layout info count, nothing is cleared.
            if (index < this.mStreamInfo.layoutInfos.Length)
            {
                for (; index < this.mStreamInfo.layoutInfos.Length; index++)
                {
                    // Each call receives the total layout info count along with the index being
                    // cleared.
                    ClearRemoteElem( index, this.mStreamInfo.layoutInfos.Length);
                }
            }
        }



        #endregion
    }
}
