/*
 * Finds a page by name in a dynamic page description and converts it into a uiitem_base tree. The
 * page becomes the root, each page element becomes a child, and a video group gets its own
 * children, one Media layer per video path. Only the first page whose pageName matches is
 * converted. A missing id, order or zIndex falls back to an empty string or zero, while other
 * fields are cast directly.
 */
using System;
using System.Collections.Generic;
namespace PhotoApp.Branch.DynamicSolu
{
    partial class DynamicSoluHelper
    {      
        private uiitem_base find_page_item(dynamic datainfo, string pagecode)
        {
            foreach (var page in datainfo.pages)
            {
                if ((string)page.pageName == pagecode)
                {
                    var re = new uiitem_base();
                    // The numeric page id is turned into a string so that it fits the same id
                    // field that elements fill from a string.
                    re.id = page.id == null ? "" : ((int)page.id).ToString();
                    re.uiname = (string)page.pageName;
                    re.order = page.pageOrder==null?0:(int)page.pageOrder;
                    re.width = (double) page.pageConfig.width;
                    re.height = (double)page.pageConfig.height;
                    re.bg_color = (string)page.pageConfig["background-color"];
                    re.ele_childs = new List<uiitem_base>();
                    foreach (var ele in page.pageElement)
                    {
                        var chi = new uiitem_base();
                        chi.id = (string)ele.id;
                        var ctype = (string)ele.type;
                        // Types other than "image" and "video-group" keep the layer_type a new
                        // uiitem_base starts with, so neither branch below sets a file path or
                        // children for them.
                        if (ctype == "image") chi.layer_type = layertype.Img;
                        else if (ctype == "video-group") chi.layer_type = layertype.BG_Container;

                        chi.z_idx = ele.style.zIndex == null ? 0 : (int)ele.style.zIndex;
                        chi.left = (double)ele.transform.x;
                        chi.top = (double)ele.transform.y;
                        // Sizes come as strings such as "120px", and stripping "px" leaves "120"
                        // for StaticTool.ValDb.
                        chi.width = StaticTool.ValDb(((string)ele.style.width).Replace("px", ""));
                        chi.height = StaticTool.ValDb(((string)ele.style.height).Replace("px", ""));
                        // Any visibility value other than "hidden" leaves the element visible.
                        chi.visible = (string)ele.style.visibility != "hidden";
                        chi.render_rotate_angle = (double)ele.transform.rotation;
                        chi.render_scale = (double)ele.transform.scale;
                        if (chi.layer_type == layertype.Img)
                        {
                            chi.file_path = (string)ele.value.data;
                        }
                        else if (chi.layer_type == layertype.BG_Container)
                        {
                            // For a video group, data is a JSON array of strings, whereas for an
                            // image it is a single path. Each path becomes a video layer the size
                            // of the group.
                            Newtonsoft.Json.Linq.JArray videolist = ele.value.data;
                            var listVideo = new List<string>();
                            foreach (var item in videolist)
                            {
                                listVideo.Add((string)item);
                            }
                            chi.ele_childs = listVideo.ConvertAll(v => new uiitem_base() { layer_type = layertype.Media, file_path = v, width = chi.width, height = chi.height });
                        }
                        re.ele_childs.Add(chi);
                    }
                    return re;
                }
            }
            // Reached only when no page name matches, so callers get null.
            return null;
        }
    }
}
