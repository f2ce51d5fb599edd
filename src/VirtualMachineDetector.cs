/*
 * Decides whether the process runs inside a virtual machine by querying WMI and testing chosen
 * properties against vendor marker strings. IsVirtualMachine runs four vendor checks in turn and
 * stops at the first one that answers true. Two of the checks walk a table that maps each WMI
 * class to property/marker pairs and return on the first match. The other two go through the
 * WmiQuery, BIOS, DiskDrive and PointingDevice helpers. Every query failure is swallowed, so a
 * host where WMI cannot be read is reported as not virtual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using ProtectionContent;

public sealed class VirtualMachineDetector : DetectorBase
{
    /// <summary>
    /// Read from each record returned by WmiQuery&lt;VirtualMachineDetector&gt;.Query. The
    /// manufacturer check reads manufacturer, and the last vendor check reads model.
    /// </summary>
    public string manufacturer;
    public string model;


    /// <summary>
    /// The || short-circuits, so later checks only run their own WMI queries while every earlier
    /// check has returned false.
    /// </summary>
    public static bool IsVirtualMachine()
    {
        return IsQemu() || IsVMware() || IsHyperV() || IsVirtualBox();
    }

    public static bool IsQemu()
    {
        // Maps a WMI class name to property-name/marker pairs. A single matching pair on any row
        // is enough to return true.
        Dictionary<string, Dictionary<string, string>> dicQuery = new Dictionary<string, Dictionary<string, string>>();
        dicQuery["Win32_DiskDrive"] = new Dictionary<string, string>()
        {
            {"Caption", "QEMU"},
            {"Model", "QEMU"},
        };
        dicQuery["Win32_VideoController"] = new Dictionary<string, string>()
        {
            {"VideoProcessor", "SeaBIOS"},
        };
        dicQuery["Win32_PhysicalMemory"] = new Dictionary<string, string>()
        {
            {"Manufacturer", "QEMU"},
        };

        foreach (var item in dicQuery)
        {
            // The per-class try means a missing or unreadable WMI class moves on to the next class
            // instead of ending the whole scan.
            try
            {
                // https://docs.microsoft.com/en-us/dotnet/api/system.management.managementobjectsearcher
                using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(
                    "Select * From " + item.Key))
                {
                    // https://docs.microsoft.com/en-us/dotnet/api/system.management.managementobject?view=net-5.0
                    foreach (ManagementObject e in objSearcher.Get())
                    {
                        foreach (var item2 in item.Value)
                        {
                            // The inner try covers a property that the class does not expose, so
                            // one absent property does not skip the remaining pairs.
                            try
                            {
                                // string.Format turns a null property value into an empty string,
                                // so ToLower never sees null. The match is a case-insensitive
                                // substring test: a value "ab-MARKER-1" matches the marker
                                // "marker".
                                if (string.Format("{0}", e.Properties[item2.Key].Value)
                                    .ToLower().Contains(item2.Value.ToLower()))
                                {
                                    return true;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
        }

        return false;
    }

    public static bool IsVMware()
    {
        // One try wraps all four probes, so an exception in any probe ends the method with false,
        // even if a later probe would have matched.
        try
        {
            IEnumerable<VirtualMachineDetector> lstGuestMachine = WmiQuery<VirtualMachineDetector>.Query(
                "Select * From Win32_ComputerSystem");
            if (lstGuestMachine.Any(x => HashingExtensions.ContainsWithComparison(x.manufacturer, "VMware", StringComparison.OrdinalIgnoreCase)))
                return true;

            IEnumerable<BIOS> lstBIOS = BIOS.FindAll();
            if (lstBIOS.Any(x => HashingExtensions.ContainsWithComparison(x.SerialNumber, "VMware", StringComparison.OrdinalIgnoreCase)))
                return true;

            IEnumerable<DiskDrive> lstDiskDrive = DiskDrive.FindAll();
            if (lstDiskDrive.Any(x => HashingExtensions.ContainsWithComparison(x.Model, "VMware", StringComparison.OrdinalIgnoreCase) ||
                HashingExtensions.ContainsWithComparison(x.Caption, "VMware", StringComparison.OrdinalIgnoreCase)))
                return true;

            IEnumerable<PointingDevice> lstPointingDevice = PointingDevice.FindAll();
            // This is a case-sensitive prefix test. A null DeviceID or PNPDeviceID throws, and the
            // catch below turns that into false.
            if (lstPointingDevice.Any(x => x.DeviceID.StartsWith("ACPI\\VMW") ||
                x.PNPDeviceID.StartsWith("ACPI\\VMW")))
                return true;
        }
        catch { }
        return false;
    }

    public static bool IsHyperV()
    {
        // Uses the same class-to-pairs table shape as the substring scan above, but the pairs are
        // matched differently below.
        Dictionary<string, Dictionary<string, string>> dicQuery =
            new Dictionary<string, Dictionary<string, string>>()
        {
            {
                "Win32_BIOS" , new Dictionary<string, string>()
                {
                    { "Name" , "Hyper-V" },
                    { "SoftwareElementID" , "Hyper-V" },
                    { "Version" , "VRTUAL" },
                    { "Caption" , "Hyper-V" },
                    { "Description" , "Hyper-V" },
                    { "SMBIOSBIOSVersion" , "Hyper-V" },
                }
            },
            {
                "Win32_Keyboard" , new Dictionary<string, string>()
                {
                    { "Description" , "Remote Desktop Keyboard Device" },
                }
            },
            {
                "Win32_BaseBoard" , new Dictionary<string, string>()
                {
                    { "Product" , "Virtual Machine" },
                    { "Version" , "Hyper-V" },
                }
            },
            {
                "Win32_ComputerSystem" , new Dictionary<string, string>()
                {
                    { "ChassisSKUNumber" , "Virtual Machine" },
                    { "Model" , "Virtual Machine" },
                    { "SystemFamily" , "Virtual Machine" },
                }
            },
            {
                "Win32_SCSIController" , new Dictionary<string, string>()
                {
                    { "Caption" , "Microsoft Hyper-V SCSI Controller" },
                    { "Description" , "Microsoft Hyper-V SCSI Controller" },
                    { "Name" , "Microsoft Hyper-V SCSI Controller" },
                    { "DeviceID" , "VMBUS" },
                    { "PNPDeviceID" , "VMBUS" },
                }
            },
            {
                "Win32_VideoController" , new Dictionary<string, string>()
                {
                    { "Caption" , "Microsoft Virtual Render Driver" },
                    { "Description" , "Microsoft Virtual Render Driver" },
                    { "InfFilename" , "vrd.inf" },
                    { "InfSection" , "VirtualRender_Inst" },
                    { "Name" , "Microsoft Virtual Render Driver" },
                    { "PNPDeviceID" , "PCI\\VEN_1414&DEV_008E&SUBSYS_00000000&REV_00\\5&311B0677&0&0" },
                }
            },
            {
                "Win32_ComputerSystemProduct" , new Dictionary<string, string>()
                {
                    { "Name" , "Virtual Machine" },
                    { "Version" , "Hyper-V" },
                }
            },
        };

        foreach (var item in dicQuery)
        {
            try
            {
                using (ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(
                    "Select * From " + item.Key))
                {
                    foreach (ManagementObject e in objSearcher.Get())
                    {
                        foreach (var item2 in item.Value)
                        {
                            try
                            {
                                // Unlike the other table scan, this is a case-sensitive prefix
                                // test. For example, "Virtual Machine 7" matches "Virtual
                                // Machine", but "A Virtual Machine" does not.
                                if (string.Format("{0}", e.Properties[item2.Key].Value)
                                    .StartsWith(item2.Value))
                                {
                                    return true;
                                }
                            }
                            catch { }
                        }
                    }
                }
            }
            catch { }
        }

        return false;
    }

    public static bool IsVirtualBox()
    {
        try
        {
            IEnumerable<VirtualMachineDetector> lstGuestMachine = WmiQuery<VirtualMachineDetector>.Query(
                "Select * From Win32_ComputerSystem");
            foreach (var item in lstGuestMachine)
            {
                // A null model throws, and the catch turns that into false without looking at the
                // remaining rows.
                if (item.model.ToLower().Contains("virtualbox"))
                    return true;
            }
        }
        catch { }
        return false;
    }
}
