/*
 * Runs the admin page for creating roles and choosing which pages each role can open. The first
 * request builds a two-level page tree with checkboxes and fills the role list, which starts with
 * two fixed entries: "-1" for no role and "0" for a new role. Picking a role clears every
 * checkbox, then ticks the pages stored for that role and sets the home page list from the role's
 * Description. Saving gathers the checked page IDs and either adds a new role or removes the
 * existing role's pages and adds them again under the same name. The role list is then reloaded.
 */
using Core.DAL.EFTModel;
using Core.DAL.Repo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RtgsWeb.Utilities;

namespace RtgsWeb.Admin
{
    public partial class RoleManagement : SecuredPage
    {
        /// <summary>
        /// A single repository per page instance; its DB is also handed to the PageRepository in
        /// bindTreeView, so both work on the same data context.
        /// </summary>
        UserRepository userRepository = new UserRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            // The tree and lists are built only on the first request and come back from view state
            // on postbacks; bindTreeView adds nodes without clearing, so calling it again would
            // duplicate them.
            if (!IsPostBack)
            {
                bindTreeView();
                loadRoleList();
                txtRoleName.Enabled = false;
                showMessage(false, "");
            }
        }

        private void loadRoleList()
        {
            ddlRole.Items.Clear();
            // The "-1" and "0" values are the ones the event handlers test to tell no selection
            // and a new role apart from real RoleIDs.
            ddlRole.Items.Add(new ListItem("Select Role", "-1"));
            ddlRole.Items.Add(new ListItem("Create New Role", "0"));
            ddlRole.DataBindShortcut(userRepository.GetRoles(), "RoleName", "RoleID");
        }

        private void bindTreeView()
        {
            // Top-level pages become parent nodes, and each parent's PageE1 collection supplies
            // its child nodes, so the tree is exactly two levels deep.
            var pages = new PageRepository() { DB = userRepository.DB }.GetParentPages();

            foreach (var parent in pages)
            {
                // SelectAction None means clicking a node's text does nothing, so only the
                // checkboxes carry meaning; the node Value holds the PageID as text.
                var parentNode = new TreeNode()
                {
                    Text = parent.PageName,
                    Value = parent.PageID.ToString(),
                    SelectAction = TreeNodeSelectAction.None
                };
                TreeView1.Nodes.Add(parentNode);
                foreach (var child in parent.PageE1)
                {
                    var childNode = new TreeNode()
                    {
                        Text = child.PageName,
                        Value = child.PageID.ToString(),
                        SelectAction = TreeNodeSelectAction.None
                    };
                    parentNode.ChildNodes.Add(childNode);
                }
            }
            TreeView1.ExpandAll();
        }

        protected void ddlRole_SelectedIndexChanged(object sender, EventArgs e)
        {
            showMessage(false, "");
            // With "0" the name box is enabled and empty; with "-1" it is disabled and empty; with
            // a real role it is disabled and shows the role name, which btnAdd_Click later passes
            // to AddRole.
            txtRoleName.Enabled = ddlRole.SelectedValue == "0" ? true : false;
            txtRoleName.Text = ddlRole.SelectedValue == "0" || ddlRole.SelectedValue == "-1" ? "" : ddlRole.SelectedItem.Text;
            // Checks are cleared before the early returns so that both fixed entries leave an
            // empty tree.
            clearCheckbox();
            if (ddlRole.SelectedValue == "-1")
            {
                return;
            }
            if (ddlRole.SelectedValue == "0") // new role;
            {
                return;
            }

            var roleId = int.Parse(ddlRole.SelectedValue);

            var role = userRepository.GetRoles().FirstOrDefault(a => a.RoleID == roleId);
            // The role's Description is used as the value of its home page entry.
            ddlHomePage.SelectedValue = role.Description;
            var roleInPages = userRepository.GetPageIDsInRole(roleId);
            // Marks a node when its PageID is among the role's page IDs; only parents and their
            // direct children are looked at.
            foreach (TreeNode node in TreeView1.Nodes)
            {
                if (roleInPages.Contains(Convert.ToInt32(node.Value)))
                {
                    node.Checked = true;
                }
                foreach (TreeNode childNode in node.ChildNodes)
                {
                    if (roleInPages.Contains(Convert.ToInt32(childNode.Value)))
                    {
                        childNode.Checked = true;
                    }
                }
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            showMessage(false, "");
            if (ddlRole.SelectedValue == "-1")
            {
                return;
            }

            List<int> roleInPages = new List<int>();

            // A checked parent counts only when it has no children; otherwise only its checked
            // children do. Example: parent 5 with children 6 and 7, with 5 and 6 checked, gives
            // [6].
            foreach (TreeNode node in TreeView1.Nodes)
            {
                if (node.Checked)
                {
                    if (node.ChildNodes.Count == 0)
                        roleInPages.Add(Convert.ToInt32(node.Value));
                }

                foreach (TreeNode childNode in node.ChildNodes)
                {
                    if (childNode.Checked)
                    {
                        roleInPages.Add(Convert.ToInt32(childNode.Value));
                    }
                }
            }

            // With no page checked nothing is saved and, since the message was hidden above,
            // nothing is shown.
            if (roleInPages.Count() < 1) return;

            if (ddlRole.SelectedValue == "0") // add new role
            {
                if (userRepository.AddRole(txtRoleName.Text, roleInPages, ddlHomePage.SelectedValue))
                {
                    showMessage(true, txtRoleName.Text + " Role added.");
                }
            }
            else // add pages to role
            {
                // An existing role is saved in two steps, first removing its page links and then
                // calling AddRole with its name; each step's result chooses the message.
                var ret = userRepository.removePagesOfRole(int.Parse(ddlRole.SelectedValue));
                if (ret)
                {
                    ret = userRepository.AddRole(txtRoleName.Text, roleInPages, ddlHomePage.SelectedValue);
                    if (ret)
                    {
                        showMessage(true, txtRoleName.Text + " Role updated.");
                    }
                    else
                    {
                        showMessage(true, txtRoleName.Text + " Role update failed.");
                    }
                }
                else
                {
                    showMessage(true, txtRoleName.Text + " Update Failed (delete).");
                }
            }

            // Reloading clears the items, so the selection falls back to the first entry, "Select
            // Role", and a newly added role appears in the list.
            loadRoleList();
        }

        /// <summary>
        /// Used for both success and failure text; false hides the panel and empties the label.
        /// </summary>
        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Unticks both levels of the tree.
        /// </summary>
        private void clearCheckbox()
        {
            foreach (TreeNode node in TreeView1.Nodes)
            {
                node.Checked = false;
                foreach (TreeNode childNode in node.ChildNodes)
                {
                    childNode.Checked = false;
                }
            }

        }

        /// <summary>
        /// Puts the form back to "Select Role" with an empty name and no checks.
        /// </summary>
        private void clearInputFields()
        {
            ddlRole.SelectedIndex = 0;
            txtRoleName.Text = "";
            clearCheckbox();
        }

        /// <summary>
        /// Ticks the first node whose PageID matches and stops, searching up to three levels; a
        /// parent or child is matched only when it has no children of its own.
        /// </summary>
        private void MarkCheckbox(TreeView treeview, int pageID)
        {
            foreach (TreeNode node in treeview.Nodes)
            {
                if (node.ChildNodes.Count == 0) // no child node
                    if (Convert.ToInt32(node.Value) == pageID)
                    {
                        node.Checked = true;
                        return;
                    }
                foreach (TreeNode childNode in node.ChildNodes)
                {
                    if (childNode.ChildNodes.Count == 0) // no child node
                        if (Convert.ToInt32(childNode.Value) == pageID)
                        {
                            childNode.Checked = true;
                            return;
                        }
                    foreach (TreeNode subChildNode in childNode.ChildNodes)
                    {
                        if (Convert.ToInt32(subChildNode.Value) == pageID)
                        {
                            subChildNode.Checked = true;
                            return;
                        }
                    }
                }
            }
        }

        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
        }

        protected void TreeView1_TreeNodeCheckChanged(object sender, TreeNodeEventArgs e)
        {
            var selectedNode = e.Node;
            var parent = selectedNode.Parent;
        }
    }
}
