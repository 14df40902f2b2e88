/*
 * Builds a UI tree from a JSON template export read from a fixed local file path. It first gets a
 * page tree from VideoIdx.get_page_ver, sizes it to the template's first page, detaches every node
 * whose ext_10 is not "fix-ele" from its parent, and passes the node list to insert_dynamic_items
 * twice. It then builds a separate root named after the template, adds one child per template page
 * and one grandchild per page element, and returns that root. Any exception during reading,
 * parsing or casting yields an empty uiitem_base instead.
 */
using Lib.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;

namespace PhotoApp.Branch.DynamicSolu
{
    partial class DynamicSoluHelper
    {
        internal uiitem_base get_page()
        {
            try
            {
                // 5.2加载文件
                string jsonFilePath = @"E:\微信存储\xwechat_files\wxid_example_user\msg\file\2025-11\template-export (23).json";
                string jsonContent = File.ReadAllText(jsonFilePath);
                // The dynamic result is navigated by property name below, so the JSON must have
                // the pages, pageConfig, pageElement, style, transform and data shape these lines
                // read.
                dynamic templateData = JsonConvert.DeserializeObject<dynamic>(jsonContent);

                // 填充动态模板
                uiitem_base uia_page = new VideoIdx().get_page_ver();
                // An empty pages array makes this index throw, which lands in the catch and
                // returns an empty item.
                uia_page.width = (double)templateData.pages[0].pageConfig.width;
                uia_page.height = (double)templateData.pages[0].pageConfig.height;
                var res = StaticTool.SearchObjectsWithAttribute<uiitem_base>(uia_page);

                // new_list is a separate copy, and detaching a node only removes it from its
                // parent's ele_childs, so res still holds every node when insert_dynamic_items
                // runs.
                var new_list = res.Where(a => StaticTool.ValStr(a.ext_10) != "fix-ele").ToList();
                foreach (var item in new_list)
                {
                    // The parent is found by child id, and only the first node in res whose
                    // children contain that id loses the child.
                    var dele_ele = res.FirstOrDefault(a => 
                        a.ele_childs != null && a.ele_childs.Any(b => b.id == item.id)
                    );
                    if(dele_ele != null)
                    {
                        dele_ele.ele_childs.Remove(item);
                    }
                }
                insert_dynamic_items(templateData, res, "ai1-page_slt_comic_style", "首页");
                insert_dynamic_items(templateData, res, "page-pho-main", "拍照预览");

                // The root takes its size from the first page only, while each page below gets its
                // own size.
                uiitem_base dynamic_page = new uiitem_base()
                {
                    solution_type = UISoluType.UISolu,
                    uiname = (string)templateData.templateName,
                    uicode = (string)templateData.templateName,
                    width = (double)templateData.pages[0].pageConfig.width,
                    height = (double)templateData.pages[0].pageConfig.height,
                    fit_to_screen_scl = true,
                    ele_childs = new System.Collections.Generic.List<uiitem_base>()
                };

                // 动态模板
                foreach (var page in templateData.pages)
                {
                    uiitem_base page_item = new uiitem_base();

                    // 页面ID
                    page_item.id = (page.id != null) ? ((int)page.id).ToString() : "";
                    page_item.uiname = (string)page.pageName;

                    // 页面排序
                    page_item.order = (page.pageOrder != null) ? (int)page.pageOrder : 0;

                    // 页面尺寸
                    page_item.width = (double)page.pageConfig.width;
                    page_item.height = (double)page.pageConfig.height;

                    // 页面背景色
                    page_item.bg_color = (string)page.pageConfig["background-color"];
                    dynamic_page.ele_childs.Add(page_item); // 页面添加到动态模板中

                    page_item.ele_childs = new System.Collections.Generic.List<uiitem_base>();

                    // 页面元素
                    foreach (var element in page.pageElement)
                    {
                        uiitem_base uia_ele = new uiitem_base();
                        uia_ele.id = (string)element.id;

                        // 根据元素类型设置图层类型
                        string eleType = (string)element.type;
                        // Types other than image and video-group keep the default layer_type, so
                        // neither content branch below fills them in.
                        if (eleType == "image")
                        {
                            // 图片元素
                            uia_ele.layer_type = layertype.Img;
                        }
                        else if (eleType == "video-group")
                        {
                            uia_ele.layer_type = layertype.BG_Container;
                        }

                        // 层级
                        uia_ele.z_idx = (element.style.zIndex != null) ? (int)element.style.zIndex : 0;

                        // 位置
                        uia_ele.left = (double)element.transform.x;
                        uia_ele.top = (double)element.transform.y;

                        // 尺寸
                        uia_ele.width = StaticTool.ValDb(((string)element.style.width).Replace("px", ""));
                        uia_ele.height = StaticTool.ValDb(((string)element.style.height).Replace("px", ""));

                        // 可见性
                        uia_ele.visible = ((string)element.style.visibility != "hidden");

                        // 渲染角度
                        uia_ele.render_rotate_angle = (double)element.transform.rotation;

                        // 渲染大小
                        uia_ele.render_scale = (double)element.transform.scale;

                        // 内容处理
                        if (uia_ele.layer_type == layertype.Img)
                        {
                            // 图片路径
                            uia_ele.file_path = (string)element.data.value;
                        }
                        else if (uia_ele.layer_type == layertype.BG_Container)
                        {
                            // 视频序列目录
                            JArray jarr = element.data.value;
                            System.Collections.Generic.List<string> photo_seqs = new System.Collections.Generic.List<string>();
                            foreach (var j in jarr)
                            {
                                photo_seqs.Add((string)j);
                            }
                            // Each path in the array becomes one Media child sized like its
                            // container, so ["a","b"] gives two children.
                            uia_ele.ele_childs = photo_seqs.ConvertAll(v => new uiitem_base() { layer_type = layertype.Media, file_path = v, width = uia_ele.width, height = uia_ele.height });
                        }

                        page_item.ele_childs.Add(uia_ele);
                    }
                }

                return dynamic_page;
            }
            catch (Exception)
            {

            }
            // Reached only when an exception was swallowed above.
            return new uiitem_base();
        }
    }
}
