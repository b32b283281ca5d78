// Stand-in for SNFS's ConfigiScsiDrives and ConfigLANGatewayDrives, which expose the SAN disks
// as iSCSI or LAN gateway drives. No SAN disk is here: a disk is a line of the label file that
// cvlabel wrote, named by its first word, and it is exposed while "[Disk <name>]" stands in the
// file system config file.
//   ConfigDrives <config file> <label file> -enum       writes TargetOutput.txt in the working folder
//   ConfigDrives <config file> <label file>             exposes the disks, drops the ones no longer labelled
//   ConfigDrives <config file> <label file> -removeall  drops every disk
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

class ConfigDrives
{
	static int Main(string[] args)
	{
		List<string> config, disks;
		try
		{
			config = new List<string>(File.ReadAllLines(args[0]));
			disks = new List<string>(File.ReadAllLines(args[1]));
		}
		catch (Exception e)
		{
			Console.WriteLine("ERROR: " + e.Message);
			return 1;
		}
		disks.RemoveAll(disk => disk.Trim() == string.Empty);
		string option = (args.Length > 2) ? args[2] : string.Empty;

		if (option == "-enum")
		{
			List<string> output = new List<string>();
			output.Add("[MediaDriveExistingTargets]");
			output.AddRange(disks.FindAll(disk => config.Contains(DiskEntry(disk))));
			output.Add("[MediaDriveUnexposedTargets]");
			output.AddRange(disks.FindAll(disk => !config.Contains(DiskEntry(disk))));
			File.WriteAllLines("TargetOutput.txt", output.ToArray());
			return 0;
		}

		List<string> labelled = disks.ConvertAll(DiskEntry);
		int removed = config.RemoveAll(line => line.StartsWith("[Disk ") && (option == "-removeall" || !labelled.Contains(line)));
		int added = 0;
		if (option != "-removeall")
		{
			foreach (string entry in labelled.FindAll(entry => !config.Contains(entry)))
			{
				config.Add(entry);
				added++;
			}
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\IxmeZo\SANConfig"))
			{
				key.SetValue("AddedEntries", added, RegistryValueKind.DWord);
				key.SetValue("RemovedEntries", removed, RegistryValueKind.DWord);
			}
		}
		File.WriteAllLines(args[0], config.ToArray());
		Console.WriteLine("{0} drives added, {1} removed", added, removed);
		return 0;
	}

	static string DiskEntry(string disk)
	{
		return "[Disk " + disk.Trim().Split(' ')[0] + "]";
	}
}
