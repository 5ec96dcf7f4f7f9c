namespace Sns
{
    /// <summary>
    /// Parameter keys of a device record; their names and order are used as stored keys, so
    /// renaming or reordering them changes what is read and written.
    /// </summary>
    public enum DeviceParameter
    {
        // Device parameter
        uid, // uid
        mac, // MAC address 
        ip, // IP address
        name, // used to have a readable name
        logicalname, // used to for machine identification
        device, // FileServer, MStop, 
        descr, // kind of description
        loc, // loacation
        mctype, // machine kind 
        mcclass, // machine class
        bm, // model
        serial, // serial number
        mcid, // MC ID
        controllerid, // controller ID
        skr, // SKR2
        tim, // TIM
        vnc, // VNC
        usb, // USB
        os, // OS
        hdimg, // HD-Image
        state, // online
        oid, // ListBox ID
        ng, // Nadelteilung
        nhg, // Kopfnadelteilung
        group, // Group name
        natype, // Type of network access
        user, // User name
        pw, // Password
        roomcoord, // Saving the room coordinates of the machine
        confdata, // Configuration data
        patdata, // Pattern data
        cw, // Kupplungsbreite
        /// <summary>
        /// One key, cc, holds both the left and right clamp cut values.
        /// </summary>
        cc, // Klemmschnitte links / rechts
        ycd, // Faden-Klemmen-Typ
        sysconf1, // Maschinenkonfiguration 1
        sysconf2, // Maschinenkonfiguration 2
        sysconf3, // Maschinenkonfiguration 3
        sysconf4, // Maschinenkonfiguration 4
        sysconf5, // Maschinenkonfiguration 5
        sysconf6, // Maschinenkonfiguration 6
        auxtd, // Aux-Abzug			
        bandtd, // Band-Abzug			
        fournl, // Fourniture links		
        fournr, // Fourniture rechts	
        ylcl, // Fadengreifer links	<--Maschinenkonfig 1-6 .12.2014
        ylcr, // Fadengreifer rechts	<--Maschinenkonfig 1-6 .12.2014
        yct, // Fadenträger Tracks	
        /// <summary>
        /// Yarn carrier count per track.
        /// </summary>
        ycpt
        // Fadenträger Anzahl	
        //
        // !! attention: string length for "ycd" was to short -> error in MachineDB
    }
}
