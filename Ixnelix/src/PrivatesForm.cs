/*
 * Dialog that shows the favorites folder as a checkable tree and saves the checked folders and
 * .url favorites to Paths.NoSyncList. Folder nodes fill lazily: a placeholder child gives them an
 * expand sign until PopulateNode replaces it. Each node's Tag holds its path relative to the root,
 * with folders ending in a backslash. Checking a node strips the checkboxes from its descendants
 * through TreeViewExtender, and BeforeCheck refuses to toggle any node without one. OK overwrites
 * the list with the tags of all checked nodes.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ixnelix;

namespace Ixnelix
{
	public class PrivatesForm : Form
	{
		private System.Windows.Forms.TreeView fileListTreeView;
		private System.Windows.Forms.ImageList foldersImageList;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		
		/// <summary>
		/// Text of the placeholder child; PopulateNode recognises an unfilled folder by this text
		/// on its first child.
		/// </summary>
		private string _dummyText = "~~##**!Ixnelix_DummyNode!**##~~";
		private string _rootDir = string.Empty;

		public PrivatesForm()
		{
			InitializeComponent();
			this._rootDir = RegistrySettings.GetFavsFolder();
			// FillTree must run before CheckNoSyncList, which searches the tree; AfterCheck is
			// attached first so the checks set there also strip descendant checkboxes.
			// BeforeExpand is only attached on Load, so Expand calls made here load nothing, which
			// is why CheckNoSyncList deep-populates on its own.
			this.FillTree();
			this.fileListTreeView.AfterCheck  += new TreeViewEventHandler(this.fileListTreeView_AfterCheck);
			this.CheckNoSyncList();
		}

		void CheckNoSyncList()
		{
			if (!File.Exists(Paths.NoSyncList))
			{
				return;
			}

			using (StreamReader sr = new StreamReader(Paths.NoSyncList))
			{
				string line = string.Empty;
				while ((line = sr.ReadLine()) != null)
				{
					// Deep-populating the top-level folder of the saved path builds its whole
					// subtree, so FindNode can reach nodes nested below it.
					TreeNode guessPrimaryNode = this.GetPrimaryNode(line);
					if (guessPrimaryNode != null) 
					{
						this.PopulateNode(guessPrimaryNode, true);
					}
					
					TreeNode node = this.FindNode(this.fileListTreeView.Nodes[0], line);
					if (node != null)
					{
						node.Checked = true;
						node.Expand();
						ExpandParents(node);
					}
				}
			}
		}

		private static void ExpandParents(TreeNode node)
		{
			TreeNode parent = node.Parent;
			while (parent != null)
			{
				parent.Expand();
				parent = parent.Parent;
			}
		}

		private TreeNode GetPrimaryNode(string path)
		{
			// The search starts at 1 to skip the leading backslash: for \Travel\Maps\ the index is
			// 7 and the primary tag is \Travel\. A top-level entry such as \Foo has no second
			// backslash and gives null.
			int secondBackslash = path.IndexOf('\\', 1);
			if (secondBackslash < 0)
			{
				return null;
			}
			string primaryName = path.Substring(0, secondBackslash + 1);
			System.Diagnostics.Trace.WriteLine("[" + secondBackslash + "]" + path + " ~ " + this._rootDir + " ~ " + primaryName);
			return this.FindNode(this.fileListTreeView.Nodes[0], primaryName);
		}
		
		/// <summary>
		/// Depth-first, pre-order search over the starting node, its siblings and all their
		/// descendants, comparing Tag strings exactly; returns null when none matches.
		/// </summary>
		private TreeNode FindNode(TreeNode parent, string tag)
		{
			TreeNode node = parent;
			while (node != null)
			{
				if (node.Tag != null && node.Tag.ToString() == tag)
				{
					return node;
				}
				if (node.FirstNode != null)
				{
					TreeNode childNode = FindNode(node.FirstNode, tag);
					if (childNode != null)
					{
						return childNode;
					}
				}
				node = node.NextNode;
			}

			// not found
			return null;
		}

		private void FillTree()
		{
			// first clean all the existng nodes
			// from the dummy entry of the main Treeview
			this.fileListTreeView.Nodes.Clear();

			FileInfo dirInfo = new FileInfo(this._rootDir);  
		
			// now create the 1st(Root) node for the Treeview.
			// set it's 'Tag' to the relative root path
			TreeNode dirRoot = this.fileListTreeView.Nodes.Add(dirInfo.Name);  
				// Tag \ makes AddDirectories and AddFiles trim it to an empty suffix and read
				// _rootDir itself; the root has no checkbox, so BeforeCheck refuses to check it.
				dirRoot.Tag = @"\";
				TreeViewExtender.RemoveCheckBoxFromNode(dirRoot);

			// fill the directory nodes
			this.AddDirectories(dirRoot, false);

			// fill the files 
			this.AddFiles(dirRoot);

			// Expand the 1st node
			this.fileListTreeView.Nodes[0].Expand();
		}

		/// <summary>
		/// Returns for files and missing folders. Because &amp;&amp; binds before ||, a folder is
		/// filled when its first child is the placeholder or when deep is set; a deep call on a
		/// folder that already has real children returns at the inner check and leaves them alone.
		/// </summary>
		private void PopulateNode(TreeNode node, bool deep)
		{
			// If it is a File - we are done
			if (File.Exists(_rootDir + node.Tag.ToString()))
			{
				return;
			}
			if (!Directory.Exists(_rootDir + node.Tag.ToString()))
			{
				return;
			}

			// Process this node only if it has only 1 child Dummy node
			if (node.Nodes.Count > 0 && node.Nodes[0].Text == _dummyText || deep)
			{
				// first remove all child nodes
				// or the single Dummy node and then regenate
				if (node.Nodes.Count > 0)
				{
					if (node.Nodes[0].Text == _dummyText)
					{
						node.Nodes.Clear();
					}
					else
					{
						return;
					}
				}

				// regenerate all child nodes
				AddDirectories(node, deep);
				AddFiles(node);
			}
		}
		

		private void AddFiles(TreeNode treeNode)
		{						
			// The trailing backslash is cut before joining, so tag \Travel\ reads _rootDir +
			// \Travel. Only .url files become nodes, named without the extension and drawn with
			// image 2.
			DirectoryInfo prntDir = new DirectoryInfo(_rootDir + treeNode.Tag.ToString().Substring(0,treeNode.Tag.ToString().Length - 1));
			FileInfo[] currFiles = prntDir.GetFiles();

			foreach(FileInfo currFile in currFiles)
			{
				if (currFile.Extension.ToLower() == ".url")
				{
					// create a new Node on the tree under the Parent Tree
					// that holds the 'Name' as well as the 'relative name' for this
					// file-system entry in the 'Tag'
					TreeNode node = treeNode.Nodes.Add(currFile.Name.Substring(0, currFile.Name.Length - currFile.Extension.Length));
					node.Tag = Paths.RelativePathNoExt(_rootDir, currFile);
					node.ImageIndex = 2;
					node.SelectedImageIndex = 2;
				}
			}
		}

		private void AddDirectories(TreeNode treeNode, bool deep)
		{
			DirectoryInfo prntDir = new DirectoryInfo(_rootDir + treeNode.Tag.ToString().Substring(0,treeNode.Tag.ToString().Length - 1));
			DirectoryInfo[] subDirs = prntDir.GetDirectories();
			
			foreach(DirectoryInfo subDir in subDirs)
			{
				// create a new Node on the tree under the Parent Tree
				// that holds the 'Name' as well as the 'relative name' for this
				// file-system entry in the 'Tag'
				TreeNode node = treeNode.Nodes.Add(subDir.Name);
				// Root prefix removed, separators normalised and a backslash appended: with root
				// C:\Favs, folder C:\Favs\Travel gets tag \Travel\.
				node.Tag = subDir.FullName.Replace(this._rootDir, "").Replace(Path.DirectorySeparatorChar, '\\') + @"\";
				
				// For the new node - if it contains Any File System entry
				// Then we put in a Dummy node to show the [+](Expand) sign on the node
				if (subDir.GetDirectories().Length > 0 || subDir.GetFiles().Length > 0)
				{
					if (deep)				
					{
						// Deep mode recurses through PopulateNode, so the whole subtree is built
						// now instead of a placeholder.
						PopulateNode(node, deep);
					}
					else
					{
						node.Nodes.Add(this._dummyText);
					}
				}
			}
		}

		private void fileListTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			// populate 'this' node only if it is _NOT_ the root node 
			if (e.Node.Parent != null)
			{
				this.PopulateNode(e.Node, false);
			}
		}

		private void PrivatesForm_Shown(object sender, EventArgs e)
		{
			this.fileListTreeView.BeforeExpand += new TreeViewCancelEventHandler(this.fileListTreeView_BeforeExpand);
		}

		private void fileListTreeView_AfterCheck(object sender, TreeViewEventArgs e)
		{
			TreeViewExtender.GetItem(e.Node);

			// Detached while it sets Checked on the parent, so that change does not re-enter this
			// handler. Unchecking a node also unchecks its parent and gives checkboxes back to its
			// descendants; checking a node removes them.
			this.fileListTreeView.AfterCheck -= new TreeViewEventHandler(this.fileListTreeView_AfterCheck);

			// if unchecked, uncheck the parent and give the children check boxes
			if (!e.Node.Checked && e.Node.Parent != null)
			{
				e.Node.Parent.Checked = false;
				this.EnableChildren(e.Node, true);
			}
			// if checked, remove the check boxes from the children
			else if (e.Node.Checked)
			{
				this.EnableChildren(e.Node, false);
			}
			
			this.fileListTreeView.AfterCheck += new TreeViewEventHandler(this.fileListTreeView_AfterCheck);

		}

		private void CheckChildren(TreeNode treeNode, bool check)
		{
			this.ChangeChildren(treeNode, check, true);
		}

		private void EnableChildren(TreeNode treeNode, bool enable)
		{
			this.ChangeChildren(treeNode, enable, false);
		}
		
		/// <summary>
		/// Deep-populates first so every descendant exists, then walks the subtree recursively,
		/// either setting Checked when setCheck is true or adding or removing checkboxes.
		/// </summary>
		private void ChangeChildren(TreeNode treeNode, bool enable, bool setCheck)
		{
			this.PopulateNode(treeNode, true);
			foreach (TreeNode node in treeNode.Nodes)
			{
				if (setCheck)
				{
					node.Checked = enable;
				}
				else
				{
					if (enable)
					{
						TreeViewExtender.AddCheckBoxToNode(node);
					}
					else
					{
						TreeViewExtender.RemoveCheckBoxFromNode(node);
					}
				}
				if (node.Nodes.Count > 0)
				{
					this.ChangeChildren(node, enable, setCheck);
				}
			}
		}
		
		private void checkChildrenButton_Click(object sender, EventArgs e)
		{
			// Detached so that setting Checked on each descendant does not run the checkbox
			// handling for every node.
			this.fileListTreeView.AfterCheck  -= new TreeViewEventHandler(this.fileListTreeView_AfterCheck);
			this.CheckChildren(fileListTreeView.SelectedNode, true);
			this.fileListTreeView.AfterCheck  += new TreeViewEventHandler(this.fileListTreeView_AfterCheck);
		}


		private void uncheckAllButton_Click(object sender, EventArgs e)
		{
			this.fileListTreeView.AfterCheck  -= new TreeViewEventHandler(this.fileListTreeView_AfterCheck);
			this.CheckChildren(fileListTreeView.SelectedNode, false);
			this.fileListTreeView.AfterCheck  += new TreeViewEventHandler(this.fileListTreeView_AfterCheck);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			ArrayList selected = new ArrayList();

			selected.AddRange(this.GetCheckedList(this.fileListTreeView.Nodes[0]));

			// Passing false overwrites the file, so names dropped from the selection disappear
			// from the list; tags are written in the tree's pre-order.
			using (StreamWriter sw = new StreamWriter(Paths.NoSyncList, false))
			{
				foreach (TreeNode node in selected)
				{
					sw.WriteLine(node.Tag);
				}
			}
			
			this.Close();
		}
	
		private ICollection GetCheckedList(TreeNode treeNode)
		{
			// Collects the checked descendants of treeNode in pre-order; treeNode itself is not
			// included.
			ArrayList selected = new ArrayList();
			foreach (TreeNode node in treeNode.Nodes)
			{
				if (node.Checked)
				{
					selected.Add(node);
				}
				if (node.Nodes.Count > 0)
				{
					selected.AddRange(this.GetCheckedList(node));
				}
			}

			return selected;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PrivatesForm));
			this.fileListTreeView = new System.Windows.Forms.TreeView();
			this.foldersImageList = new System.Windows.Forms.ImageList(components);
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// fileListTreeView
			// 
			this.fileListTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right));
			this.fileListTreeView.CheckBoxes = true;
			this.fileListTreeView.ImageList = this.foldersImageList;
			this.fileListTreeView.Location = new System.Drawing.Point(8, 8);
			this.fileListTreeView.Name = "fileListTreeView";
			this.fileListTreeView.SelectedImageIndex = 1;
			this.fileListTreeView.Size = new System.Drawing.Size(400, 416);
			this.fileListTreeView.TabIndex = 3;
			this.fileListTreeView.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.fileListTreeView_BeforeCheck);
			// 
			// foldersImageList
			// 
			this.foldersImageList.ImageSize = new System.Drawing.Size(16, 16);
			this.foldersImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("foldersImageList.ImageStream")));
			this.foldersImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonOK.Location = new System.Drawing.Point(248, 440);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.okButton_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonCancel.Location = new System.Drawing.Point(336, 440);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 4;
			this.buttonCancel.Text = "Cancel";
			// 
			// PrivatesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(416, 475);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.fileListTreeView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "PrivatesForm";
			this.Text = "Private Favorites";
			this.Load += new System.EventHandler(this.PrivatesForm_Shown);
			this.ResumeLayout(false);

		}

		private void fileListTreeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Cancels toggles on nodes without a checkbox, such as the root and the descendants of
			// a checked folder.
			if (!TreeViewExtender.HasCheckBox(e.Node))
			{
				e.Cancel = true;
			}
		}
	}
}
