/*
 * Shows or hides the check box of one tree node by sending TVM_GETITEM or TVM_SETITEM to the
 * native tree-view control. NewItem builds a TVITEM whose mask and stateMask limit each call to
 * the node's state-image bits, leaving its other state flags as they are.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Ixnelix
{
	/// <summary>
	/// Shows or hides the check box of a single tree node through its state image
	/// (0 none, 1 unchecked, 2 checked).
	/// </summary>
	public class TreeViewExtender
	{
		/// <summary>
		/// 0x1100 is TV_FIRST; offsets 62 and 63 are the Unicode forms of the get and set messages.
		/// </summary>
		private const int TVM_GETITEM = 0x1100 + 62;
		private const int TVM_SETITEM = 0x1100 + 63;
		private const int TVIF_STATE = 0x0008;
		private const int TVIF_HANDLE = 0x0010;
		private const int TVIS_STATEIMAGEMASK = 0xF000;

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		public class TVITEM
		{
			public int mask;
			public IntPtr hItem;
			public int state;
			public int stateMask;
			public IntPtr pszText;
			public int cchTextMax;
			public int iImage;
			public int iSelectedImage;
			public int cChildren;
			public IntPtr lParam;
		}

		public static TVITEM GetItem(TreeNode node)
		{
			TVITEM item = NewItem(node);
			User32.SendMessage(node.TreeView.Handle, TVM_GETITEM, IntPtr.Zero, item);
			return item;
		}

		public static bool HasCheckBox(TreeNode node)
		{
			// Nonzero bits 12 to 15 mean the node has a state image, and so a check box.
			return (GetItem(node).state & TVIS_STATEIMAGEMASK) != 0;
		}

		public static void AddCheckBoxToNode(TreeNode node)
		{
			// Image 2 is chosen for a checked node and 1 for an unchecked one, so the new box
			// matches node.Checked.
			SetStateImage(node, node.Checked ? 2 : 1);
		}

		public static void RemoveCheckBoxFromNode(TreeNode node)
		{
			SetStateImage(node, 0);
		}

		private static void SetStateImage(TreeNode node, int index)
		{
			TVITEM item = NewItem(node);
			// The image index sits in bits 12 to 15: 2 << 12 gives 0x2000 (checked), 1 << 12 gives
			// 0x1000 (unchecked), and 0 removes the box.
			item.state = index << 12;
			User32.SendMessage(node.TreeView.Handle, TVM_SETITEM, IntPtr.Zero, item);
		}

		private static TVITEM NewItem(TreeNode node)
		{
			TVITEM item = new TVITEM();
			item.mask = TVIF_HANDLE | TVIF_STATE;
			item.hItem = node.Handle;
			item.stateMask = TVIS_STATEIMAGEMASK;
			return item;
		}
	}
}
