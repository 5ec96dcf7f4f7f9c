namespace Phx.Components.Data.PatternData.Machine {
    
    /// <summary>Machine attribut <see cref="Machine.McAttribYcSetting"/>.</summary>
    public interface IMcAttribYcSettingItem : IDataContract {
        /// <summary>Yarn Carrier Typ.</summary>
        YcType YcType { get; set; }

        /// <summary>Garn Id.</summary>
        int YarnID { get; set; }
        
        /// <summary>Garn führer Id.</summary>
        int YcID { get; set; }
        
        /// <summary>Garn führer Hub Puls Id.</summary>
        int YcGroundPositionID { get; set; }
        
        /// <summary>Copy machine attribut with all values.</summary>
        /// <param name="destination">Destination.</param>
        void CopyTo(IMcAttribYcSettingItem destination);
    }
}
