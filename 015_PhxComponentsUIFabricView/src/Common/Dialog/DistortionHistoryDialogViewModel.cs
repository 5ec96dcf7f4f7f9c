/*
 * Reads the distortion history of a test fabric view from native code into a list of entries.
 * There is one entry per relaxation step for CPU or GPU, or one per Z step when zHistory is set.
 * Choosing an entry through CurrentEntry writes its index into the matching step property of the
 * owning OptionViewModel, so the dialog selection drives which step that option model holds. Title
 * and that step property follow the same precedence: ZHistory first, then IsGpu, else CPU.
 */
using System.Collections.Generic;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.FabricView.ViewModels;

namespace Phx.Components.UI.FabricView.Common.Dialog
{
    public class DistortionHistoryDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Index into HistoryEntries of the selected step, which equals the entry's Step value;
        /// starts at 0.
        /// </summary>
        private int currentEntry;

        public DistortionHistoryDialogViewModel(TestFabricViewViewModel testFabricViewViewModel, bool gpu,
            bool zHistory)
        {
            TestFabricViewViewModel = testFabricViewViewModel;
            IsGpu = gpu;
            ZHistory = zHistory;
            if (!zHistory)
            {
                var steps = testFabricViewViewModel.FabricViewCpp.GetRelaxationSteps(gpu);
                // The field already holds 0, so this hits the setter's early return and neither
                // writes OptionViewModel nor raises a notification.
                CurrentEntry = 0;
                // The argument is only the capacity; the list starts empty and the loop adds one
                // entry per step, so zero steps give an empty list.
                HistoryEntries = new List<DistortionHistoryEntry>(steps);
                for (var i = 0; i < steps; i++)
                {
                    var whatHappened = string.Empty;
                    float maxForceNorm = 0;
                    long millisecondsSinceStart = 0;
                    testFabricViewViewModel.FabricViewCpp.GetStepInformation(i, gpu, ref whatHappened, ref maxForceNorm,
                        ref millisecondsSinceStart);
                    HistoryEntries.Add(
                        new DistortionHistoryEntry { Step = i, WhatHappened = whatHappened, MaxForceNorm = maxForceNorm });
                }
            }
            else
            {
                var steps = testFabricViewViewModel.FabricViewCpp.GetNumZSteps();
                CurrentEntry = 0;
                HistoryEntries = new List<DistortionHistoryEntry>(steps);
                for (var i = 0; i < steps; i++)
                {
                    var whatHappened = string.Empty;
                    float maxForceNorm = 0;
                    long millisecondsSinceStart = 0;
                    // The Z query returns no force value, so every Z entry keeps MaxForceNorm at
                    // 0.
                    testFabricViewViewModel.FabricViewCpp.GetStepInformationZ(i, ref whatHappened,
                        ref millisecondsSinceStart);
                    HistoryEntries.Add(
                        new DistortionHistoryEntry { Step = i, WhatHappened = whatHappened, MaxForceNorm = maxForceNorm });
                }
            }
        }

        public bool ZHistory { get; }

        public string Title
        {
            get
            {
                if (ZHistory)
                    return "Z History";
                if (IsGpu)
                    return "GPU History";
                else
                    return "CPU History";
            }
        }

        public bool IsGpu { get; }

        public TestFabricViewViewModel TestFabricViewViewModel { get; }

        public List<DistortionHistoryEntry> HistoryEntries { get; }

        public int CurrentEntry
        {
            get => currentEntry;
            set
            {
                // Reselecting the current step returns here without touching OptionViewModel or
                // raising a notification.
                if (CurrentEntry == value)
                    return;

                currentEntry = value;
                if (ZHistory)
                    TestFabricViewViewModel.OptionViewModel.StepZ = value;
                else if (IsGpu)
                    TestFabricViewViewModel.OptionViewModel.RelaxedStepGpu = value;
                else
                    TestFabricViewViewModel.OptionViewModel.RelaxedStep = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Accepts OK with no check.
        /// </summary>
        protected override bool OnOk()
        {
            return true;
        }
    }

    public class DistortionHistoryEntry : BindingBase
    {
        public int Step { get; set; }

        public string WhatHappened { get; set; }

        public float MaxForceNorm { get; set; }
    }
}
