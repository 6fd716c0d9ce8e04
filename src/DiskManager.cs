using System;
using UnityEngine;

/// <summary>
/// DiskManager: puts disks into the slots the shell can reach (slot 0 is /usr, slot 1 /usr2).
/// </summary>
public class DiskManager : MonoBehaviour {
	static readonly string[] slotNames = { "usr", "usr2" };

	public void Mount(Disk disk, int slot) {
		FileUtils.disks[slotNames[slot]] = disk;
	}

	protected void OnDestroy() {
		foreach (string name in slotNames) FileUtils.disks.Remove(name);
	}
}
