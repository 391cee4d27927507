/*
 * On the first request only, binds recommended exhibitions and activities to two repeaters. When
 * either list is empty, it writes a placeholder div into the matching literal.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrideTia.DAL;

namespace BrideTia.Web
{
    public class Default : Page
    {
        protected Repeater rptExhibitions;
        protected Repeater rptActivities;
        protected Literal emptyEx;
        protected Literal emptyAc;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Postbacks skip both queries and the binding.
            if (!IsPostBack)
            {
                List<Exhibition> exList = ExhibitionDb.GetRecommend();
                rptExhibitions.DataSource = exList;
                rptExhibitions.DataBind();
                // The literal gets raw HTML with class "empty", shown only when no exhibitions
                // come back.
                if (exList.Count == 0) emptyEx.Text = "<div class=\"empty\">暂无推荐展会</div>";

                List<Activity> acList = ActivityDb.GetRecommend();
                rptActivities.DataSource = acList;
                rptActivities.DataBind();
                if (acList.Count == 0) emptyAc.Text = "<div class=\"empty\">暂无推荐活动</div>";
            }
        }
    }
}
