/*
 * Extends the common fabric view with development tools. It exposes debug and constant buffer
 * data, test values, and relaxation control (reset, global relaxation, shaking). It can show
 * single relaxation and Z steps, and it returns timing reports as strings.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

using Phx.Components.Native.Types;

namespace Phx.Components.Native
{
  #region DevelopmentFabricView

  public interface IDevelopmentFabricViewCppBase : IFabricViewCppBase
  {
    DebugDataCpp GetDebugData();
    ConstantBufferCpp GetConstantBufferCpp();
    void ResetDistortionCalculation();
    void CalculateGlobalRelaxation();
    void SetTestValues(IList<TestValueCli> testValues);
    IList<TestValueCli> GetTestValues();
    void SetTestValuesStitchDensity(float height, float width, float reference);
    void ShakeAllPositions(float intensity);
    int GetRelaxationSteps(bool gpu);

    void ShowRelaxationStep(int step, bool gpu);
    int GetNumZSteps();
    void ShowStepZToDisplay(int step);
    /// <summary>
    /// Results come back through the ref parameters. The Z variant takes no gpu flag and returns no
    /// maxForce.
    /// </summary>
    void GetStepInformation(int step, bool gpu, ref string whatHappened, ref float maxForce, ref long tellPos);
    void GetStepInformationZ(int step, ref string whatHappened, ref long tellPos);

    string GetRenderTimingInformation();

    string GetStartupTimingInformation();

    string GetDistortionTimingInformation();
  }

  #endregion
}
