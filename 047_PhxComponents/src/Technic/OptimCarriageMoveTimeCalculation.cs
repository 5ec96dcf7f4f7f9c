/*
 * Estimates how long the carriage takes to travel from one position to another under a servo speed
 * profile made of a start ramp, a constant-speed part and a brake ramp. The constructor reads
 * servo and system settings, narrows the right end switch on tandem machines and falls back to
 * defaults when settings are zero. It then builds the start and brake ramp tables, reduces each
 * table to a scaled integral, and has Berechne_konstanten turn both integrals into the two dynamic
 * constants. Calculate_complete_vel_ramp_time uses the integrals, ramp lengths and constants to
 * split a travel distance into ramp and constant-speed parts. When the ramps alone would be longer
 * than the distance, it lowers the speed; UseKurze_Umkehr decides whether ramp lengths also shrink
 * at lower speed.
 */
using System;
using Phx.Components.TechnicStrokeGeneration;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System.Runtime.CompilerServices;

namespace Phx.Components.Technic
{
    internal class OptimCarriageMoveTimeCalculation
    {
        /// <summary>
        /// pi/2, used as the quarter period for the cosine, 1 minus sine and Glinsky brake tables.
        /// </summary>
        private const double PIHALBE = 1.570796327;

        /// <summary>
        /// Multiplies the configured VRef to give v_max, the speed at which the short-reversal
        /// branch of Calculate_complete_vel_ramp_time uses the full ramp lengths.
        /// </summary>
        private const double SERVOGESCHWFAKTOR = 12253.0;

        /// <summary>
        /// Ramp types as read from the servo RampType setting. The start table has branches that
        /// fill it for 0, 4, 7 and 8, and the brake table also for 2; every other value leaves the
        /// table all zero. Because the constructor treats 0 as unset, type 0 is replaced by
        /// POLY_CNC before either table is built.
        /// </summary>
        private const int SERVORAMPENFAHRTYP_SINUS = 0;
        private const int SERVORAMPENFAHRTYP_POTENZ = 2;
        private const int SERVORAMPENFAHRTYP_LINEAR = 4;
        private const int SERVORAMPENFAHRTYP_CYCLOID = 5;
        private const int SERVORAMPENFAHRTYP_ELYPTISCH = 6;
        private const int SERVORAMPENFAHRTYP_GLINSKY = 7;
        private const int SERVORAMPENFAHRTYP_POLY_CNC = 8;

        /// <summary>
        /// Sum of the 1024 start table entries times 0.0032, truncated. It scales the start ramp
        /// distance p1 and feeds Konstante1. Example: a table sum of 174000 becomes 556.
        /// </summary>
        private int startrampe_rampen_integral;
        /// <summary>
        /// Same for the brake table; it stays 0 until Berechne_bremsrampe has run.
        /// </summary>
        private int bremsrampe_rampen_integral;

        DYNAMIKKONSTANTEN dynamikkonstanten;
        /// <summary>
        /// Lower bound for the scaled ramp lengths in the short-reversal branch.
        /// </summary>
        ushort rampenfaktor_min;
        /// <summary>
        /// Configured VRef times SERVOGESCHWFAKTOR, truncated to int; for example, VRef 1.0 gives
        /// 12253.
        /// </summary>
        int v_max;

        /// <summary>
        /// Start and brake ramp lengths from the servo settings, truncated to ushort; both default
        /// to 190.
        /// </summary>
        MAX_LAENGE max_laenge;

        /// <summary>
        /// Konstante1 is the combined ramp distance used to pick a speed when short reversal is
        /// off. Konstante2 is a cube root scaled by 256, used to pick a speed from distance^(2/3)
        /// when short reversal is on.
        /// </summary>
        internal struct DYNAMIKKONSTANTEN
        {
            internal uint Konstante1;
            internal ushort Konstante2;
        }
        

        internal struct MAX_LAENGE
        {
            internal ushort max_laenge_0_start;
            internal ushort max_laenge_0_start_init;
            internal ushort max_laenge_0_brems;
            internal ushort max_laenge_0_brems_init;
        }

        /// <summary>
        /// Polynomial coefficients, highest power first, evaluated by Horner's scheme at the table
        /// index 0..1023. Only the last three are non-zero, so the curve is the parabola
        /// -0.00024366·x² + 0.49853·x. Its peak lies at x ≈ 1023, where it is about -255 + 510 =
        /// 255; at 0 it is about 0. Both arrays hold the same values, and the brake table stores
        /// its curve mirrored.
        /// </summary>
        float[] start_poly, stop_poly;

        /// <summary>
        /// schlossAbstand and maxSystem are only read for the tandem end switch correction in the
        /// constructor.
        /// </summary>
        double schlossAbstand;

        int maxSystem;

        /// <summary>
        /// End switch positions from the servo settings times 10; the right one is reduced on
        /// tandem machines.
        /// </summary>
        internal int EndschalterLinksDeziNic { get; set; }
        internal int EndschalterRechtsDeziNic { get; set; }
        internal int UmkehrverlaengerungNadelauswahlDeziNic { get; set; }
        /// <summary>
        /// Selects the short-reversal branch in Calculate_complete_vel_ramp_time; the constructor
        /// sets it to true.
        /// </summary>
        internal bool UseKurze_Umkehr { get; set; }
        internal OptimCarriageMoveTimeCalculation(StrokeGenMcConfigData mcConfigData, int umkehrverlaengerungNadelauswahlDeziNic)
        {
            EndschalterLinksDeziNic = mcConfigData.MachineData.Attrib.Servo.SWEndSwitchLeft * 10;
            EndschalterRechtsDeziNic = mcConfigData.MachineData.Attrib.Servo.SWEndSwitchRight * 10;
            schlossAbstand = mcConfigData.MachineData.Attrib.System.SysDistance;
            double tandemSchlossAbstand = mcConfigData.MachineData.Attrib.Tandem.SysDistance;
            maxSystem = mcConfigData.MaxUsableKnitSys;


            if (mcConfigData.MachineData.Attrib.Tandem.IsEnabled)
            {
                // maxSystem / 2 is an integer division. For example, 6 systems with system
                // distance 5 and tandem distance 20 give (3 - 1)·5 + 20 = 30.
                double gesamtSysBreite = (maxSystem / 2 - 1) * schlossAbstand + tandemSchlossAbstand;

                double resDistanz = mcConfigData.MachineData.Attrib.Tandem.CouplingWidth - gesamtSysBreite;
                // The cast applies to resDistanz before the multiplication, so the fraction is
                // dropped first: a surplus of 2.7 cuts the right end switch by 2·160 = 320.
                if (resDistanz > 0) EndschalterRechtsDeziNic -= (int)resDistanz * 160;
            }
            double rampenlangestart = mcConfigData.MachineData.Attrib.Servo.RampLengthStart;
            double rampenlangestopp = mcConfigData.MachineData.Attrib.Servo.RampLengthStopp;
            double velocity = mcConfigData.MachineData.Attrib.Servo.VRef;
            int servorampentyp = mcConfigData.MachineData.Attrib.Servo.RampType;
            int servoTyp = mcConfigData.MachineData.Attrib.Servo.Type;
            // If any of the four settings is zero, both ramp lengths fall back to 190 and the type
            // to POLY_CNC; the velocity is left as configured.
            if ((rampenlangestart == 0)
              || (rampenlangestopp == 0)
              || (velocity == 0)
              || (servorampentyp == 0))
            {
                /* Wenn 0, hält die Velocity nie an... */
                rampenlangestart = 190;
                rampenlangestopp = rampenlangestart;
                servorampentyp = SERVORAMPENFAHRTYP_POLY_CNC;
            }



            max_laenge.max_laenge_0_start_init = (ushort)rampenlangestart;
            max_laenge.max_laenge_0_start = (ushort)rampenlangestart;
            max_laenge.max_laenge_0_brems_init = (ushort)rampenlangestopp;
            max_laenge.max_laenge_0_brems = (ushort)rampenlangestopp;
            v_max = (int)(velocity * SERVOGESCHWFAKTOR);

            start_poly = new float[7];
            start_poly[0] = 0;
            start_poly[1] = 0;
            start_poly[2] = 0;
            start_poly[3] = 0;
            start_poly[4] = -0.00024366f;
            start_poly[5] = 0.49853f;
            start_poly[6] = -0.00000000000213160f;


            stop_poly = new float[7];
            stop_poly[0] = 0;
            stop_poly[1] = 0;
            stop_poly[2] = 0;
            stop_poly[3] = 0;
            stop_poly[4] = -0.00024366f;
            stop_poly[5] = 0.49853f;
            stop_poly[6] = -0.00000000000213160f;


            // The start table must be built first. Both builders end with Berechne_konstanten, and
            // only the second call sees both integrals, so its constants are the ones kept.
            Berechne_startrampe(servorampentyp);
            Berechne_bremsrampe(servorampentyp);
            UseKurze_Umkehr = true;
            UmkehrverlaengerungNadelauswahlDeziNic = umkehrverlaengerungNadelauswahlDeziNic;
        }




        /// <summary>
        /// Returns an estimated travel time from start_pos to end_pos at the given velocity. The
        /// time is the sum of a constant-speed part, the start and brake ramp times and 1,
        /// truncated to ushort. It returns 0 for zero velocity or zero distance.
        /// </summary>
        internal ushort Calculate_complete_vel_ramp_time(
                                    uint velocity,
                                    int start_pos,
                                    int end_pos)
        {
            uint p1, p2, p3;
            ushort vel_ramp_start;
            ushort vel_ramp_ende;

            if (velocity == 0)
                return 0;



            if (UseKurze_Umkehr)
            {
                // p is the square root of velocity/v_max scaled by 2^14, so full speed gives 128
                // and quarter speed gives 64. The ramp lengths below therefore shrink with the
                // square root of the speed.
                uint p = (uint)Math.Sqrt(Math.Abs((uint)((velocity << 14) / v_max)));


                p2 = (uint)(p * (max_laenge.max_laenge_0_start << 1));
                // Ramp length ×2p/409: at full speed with length 190 this is 128·380/409 = 118,
                // the same as the fixed value in the other branch.
                p2 /= (uint)409;
                vel_ramp_start = (ushort)p2;
                if (vel_ramp_start < rampenfaktor_min)
                {
                    vel_ramp_start = rampenfaktor_min;
                }

                p2 = (uint)(p * (max_laenge.max_laenge_0_brems << 1));
                p2 /= (uint)409;
                vel_ramp_ende = (ushort)p2;
                if (vel_ramp_ende < rampenfaktor_min)
                {
                    vel_ramp_ende = rampenfaktor_min;
                }

            }
            else
            {
                // Fixed ramp lengths ×256/409, independent of speed: 190 gives 48640/409 = 118.
                p2 = (uint)(max_laenge.max_laenge_0_start << 8);
                p2 /= (uint)409;
                vel_ramp_start = (ushort)p2;

                p2 = (uint)(max_laenge.max_laenge_0_brems << 8);
                p2 /= (uint)409;
                vel_ramp_ende = (ushort)p2;
            }


            // Direction does not matter; only the absolute distance is used.
            uint strecke = (uint)Math.Abs(end_pos - start_pos);

            if (strecke == 0) return 0;

            /* Die Zeit, die mit maximaler Geschwindigkeit gefahren werden kann... */

            p1 = (uint)(velocity * (ulong)startrampe_rampen_integral);
            // p1 = velocity·start integral/32·ramp length/2048, that is
            // velocity·integral·length/65536, the distance covered during the start ramp. The
            // shifts between the multiplications keep the intermediate products smaller.
            p1 >>= 5;
            p1 *= vel_ramp_start;
            p1 >>= 11;

            // Same calculation for the distance covered during the brake ramp.
            p2 = (uint)(velocity * (ulong)bremsrampe_rampen_integral);
            p2 >>= 5;
            p2 *= vel_ramp_ende;
            p2 >>= 11;

                        // Combined distance of both ramps at this velocity.
                        p3 = (uint)(Math.Abs(p1 + p2));

            // The distance is shorter than both ramps together, so the move never reaches this
            // velocity. A lower speed with shorter ramps is used, and there is no constant-speed
            // part.
            if (strecke < p3)
            {
                if (UseKurze_Umkehr)
                {
                    /*  Vmax ist geändert worden. Damit die Zeit auf die Weite passt, muß
                        die Vmax hier entsprechend angepaßt werden.
                    Wir gehen dabei davon aus, daß:
                        Strecke ~ v^(3/2)

                    daraus folgt:
                        v ~ Strecke^(2/3)

                    sei
                        strecke = x^3

                    Dann:
                            v   = x^2
                        daraus:
                            v^3 = x^6
                            v   = x^2
                    und
                            x   = Wurzel(v^3) / Wurzel(v)
                    Es muß dann gelten;
                        v2 = Wurzel(v1^3)/Wurzel(strecke)

                    Ist dann p2 = Wurzel(strecke)
                        p1 = v*v
                        p2 = Wurzel(p1)

                        v2 = (v/Wurzel(p1))^2 * konstante             => : = 2^5
                        v2 = ((v * 2^5) / Wurzel(p1))^2 * konstante * 2^-5    <= : = 2^10  ( << 5)

                    Wobei die Konstante2 bei v_alt etwa 19 betragen soll
                    */

                    velocity = (uint)Math.Exp(Math.Log(strecke) * 2.0 / 3.0);

                    // velocity becomes distance^(2/3)·Konstante2/256, truncated at each step as in
                    // the derivation above. For example, distance 1000 gives about 100, and with
                    // Konstante2 3970 about 1550.
                    velocity *= dynamikkonstanten.Konstante2;
                    velocity >>= 8;

                    // Recomputes p and the ramp lengths from the reduced speed.
                    uint p = (uint)Math.Sqrt(Math.Abs((uint)((velocity << 14) / v_max)));


                    p2 = (uint)(p * (max_laenge.max_laenge_0_start << 1));
                    // Adding 327 before dividing by 409 rounds up whenever the remainder is at
                    // least 82. For example, 900 gives 1227/409 = 3, where plain division gives 2.
                    p2 = (p2 + 327) / 409;
                    if (p2 < rampenfaktor_min) p2 = rampenfaktor_min;
                    vel_ramp_start = (ushort)p2;

                    p2 = (uint)(p * (max_laenge.max_laenge_0_brems << 1));
                    p2 = (p2 + 327) / 409;
                    if (p2 < rampenfaktor_min) p2 = rampenfaktor_min;
                    vel_ramp_ende = (ushort)p2;
                }
                else
                {
                    velocity = strecke * 256;
                    velocity /= dynamikkonstanten.Konstante1;
                }

                p3 = 0;
            }
            else
            {
                // Distance left for constant speed after both ramps.
                p3 = (uint)(strecke - p1 - p2);

                // p3 is unsigned, so a wrapped subtraction shows up as a negative int and is
                // clamped to 0.
                if ((int)p3 < 0) p3 = 0;
                else
                {
                    // Constant-speed time is distance·125/velocity + 2; for example, 8000 at
                    // velocity 1000 gives 1000 + 2 = 1002.
                    p3 = (uint)(p3 * 125);
                    p3 /= velocity;
                    p3 = (uint)(p3 + 2);
                }
            }




            // Converts each ramp length back with ×409/256 and adds both to the constant-speed
            // time plus 1; a ramp value of 118 contributes 48262 >> 8 = 188. The cast to ushort
            // keeps only the low 16 bits.
            p2 = (uint)((int)p3 + ((vel_ramp_start * 409) >> 8) + ((vel_ramp_ende * 409) >> 8) + 1);

            return ((ushort)p2);
        }

        /// <summary>
        /// Fills a 1024-entry start table that rises with the index and sums it into
        /// startrampe_rampen_integral. It then scales that sum by 0.0032 and recomputes the
        /// constants.
        /// </summary>
        private void Berechne_startrampe(int rampenArt)
        {
            startrampe_rampen_integral = 0;
            UInt16 cnt;
            ushort[] rampe = new ushort[1024];
            ushort[] rampe_integral = new ushort[1024];

            UInt32 summe;
            double pp;
            double rampe_double;

            switch (rampenArt)
            {
                case SERVORAMPENFAHRTYP_SINUS:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // Quarter sine over the index, ×256 plus 0.5 for rounding, then (x +
                        // 1)/257·255 maps the values into about 1..255. Index 0 gives 1.5/257·255
                        // = 1.49, which becomes 1; index 1023 gives about 255.5, which becomes
                        // 255.
                        rampe_double = Math.Sin(((double)(cnt * 3.141592653589793) / 2) / 1024);
                        rampe_double *= 256;
                        rampe_double += 0.5;
                        rampe_double = ((rampe_double + 1) / 257) * 255;
                        rampe[cnt] = (ushort)rampe_double;
                        startrampe_rampen_integral += rampe[cnt];
                    }
                    break;
                case SERVORAMPENFAHRTYP_LINEAR:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // Straight line from 1.5 to 256.5, so the entries run from 1 to 256.
                        rampe_double = cnt * (255.0 / 1023.0);
                        rampe_double += 1.5;
                        rampe[cnt] = (UInt16)rampe_double;
                        startrampe_rampen_integral += rampe[cnt];
                    }
                    break;
                case SERVORAMPENFAHRTYP_GLINSKY:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // x = index/256 runs from 0 to about 4. The curve x − sin(x·π/2)/(π/2)
                        // starts flat and grows to about 4; ×64 gives about 256, mapped as in the
                        // sine case to about 1..255.
                        rampe_double = ((double)cnt / 256) - Math.Sin(((double)cnt / 256) * ((double)3.141592653589793 / 2)) / 1.5707963267948966;
                        rampe_double *= 64;
                        rampe_double += 0.5;

                        rampe_double = ((rampe_double + 1) / 257) * 255;
                        rampe[cnt] = (UInt16)rampe_double;
                        startrampe_rampen_integral += rampe[cnt];
                    }
                    break;
                case SERVORAMPENFAHRTYP_POLY_CNC:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        pp = cnt;
                        // Horner evaluation of start_poly. The result is then divided by 256
                        // rather than 257, so index 0 gives 1.5/256·255 ≈ 1.49, which becomes 1.
                        rampe_double = pp * start_poly[0];
                        rampe_double = rampe_double * pp + start_poly[1];
                        rampe_double = rampe_double * pp + start_poly[2];
                        rampe_double = rampe_double * pp + start_poly[3];
                        rampe_double = rampe_double * pp + start_poly[4];
                        rampe_double = rampe_double * pp + start_poly[5];
                        rampe_double = rampe_double * pp + start_poly[6];

                        rampe_double += 0.5;
                        rampe_double = ((rampe_double + 1) / 256) * 255;
                        rampe[cnt] = (UInt16)rampe_double;
                        startrampe_rampen_integral += rampe[cnt];
                    }
                    break;
                case SERVORAMPENFAHRTYP_CYCLOID:
                    break;
                case SERVORAMPENFAHRTYP_ELYPTISCH:
                    break;
                default:
                    break;
            }

            summe = 0;
            for (cnt = 0; cnt < 1024; cnt++)
            {
                summe += rampe[cnt];
                rampe_integral[cnt] = (UInt16)(summe >> 2);
            }

            rampe_double = startrampe_rampen_integral * 0.0032;
            startrampe_rampen_integral = (int)rampe_double;
            Berechne_konstanten();
        }

        /// <summary>
        /// Braking counterpart of the start table: entries fall with the index. The sum is scaled
        /// by 0.0032 into bremsrampe_rampen_integral, and the constants are recomputed with both
        /// integrals.
        /// </summary>
        private void Berechne_bremsrampe(int rampenArt)
        {
            bremsrampe_rampen_integral = 0;
            UInt16 cnt;

            ushort[] rampe = new ushort[1024];
            double rampe_double;

            switch (rampenArt)
            {
                case SERVORAMPENFAHRTYP_SINUS:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // Cosine from 1 to almost 0, mapped as in the start sine case, so entries
                        // run from about 255 down to 1.
                        rampe_double = Math.Cos((double)cnt * (PIHALBE / 1024));
                        rampe_double *= 256;
                        rampe_double += 0.5;
                        rampe_double = ((rampe_double + 1) / 257) * 255;
                        rampe[cnt] = (ushort)rampe_double;
                    }
                    break;
                case SERVORAMPENFAHRTYP_POTENZ:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // 1 − sine falls from 1 to almost 0. It falls fastest near index 0 and
                        // flattens toward 1023, where the entry is 1.
                        rampe_double = 1 - Math.Sin((double)cnt * (PIHALBE / 1024));
                        rampe_double *= 256;
                        rampe_double += 0.5;
                        rampe_double = ((rampe_double + 1) / 257) * 255;
                        rampe[cnt] = (ushort)rampe_double;
                    }
                    break;
                case SERVORAMPENFAHRTYP_LINEAR:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // 255.5 minus the line, so the entries run from 255 down to 0.
                        rampe_double = (double)(cnt) * (-(255.0 / 1023.0));
                        rampe_double += 255.5;
                        rampe[cnt] = (ushort)rampe_double;
                    }
                    break;
                case SERVORAMPENFAHRTYP_GLINSKY:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        // Glinsky curve evaluated at 1023 − index, so it falls from about 255 to
                        // 1.
                        rampe_double = (double)(1023 - cnt) / 256 - (Math.Sin((double)(1023 - cnt) / 256 * PIHALBE) / PIHALBE);
                        rampe_double *= 64;
                        rampe_double += 0.5;
                        rampe_double = ((rampe_double + 1) / 257) * 255;
                        rampe[cnt] = (ushort)rampe_double;
                    }
                    break;
                case SERVORAMPENFAHRTYP_CYCLOID:  /* nur brems */
                    break;
                case SERVORAMPENFAHRTYP_ELYPTISCH: /* nur brems */
                    break;
                case SERVORAMPENFAHRTYP_POLY_CNC:
                    for (cnt = 0; cnt < 1024; cnt++)
                    {
                        double pp = cnt;
                        rampe_double = pp * stop_poly[0];
                        rampe_double = rampe_double * pp + stop_poly[1];
                        rampe_double = rampe_double * pp + stop_poly[2];
                        rampe_double = rampe_double * pp + stop_poly[3];
                        rampe_double = rampe_double * pp + stop_poly[4];
                        rampe_double = rampe_double * pp + stop_poly[5];
                        rampe_double = rampe_double * pp + stop_poly[6];

                        rampe_double += 0.5;
                        rampe_double = ((rampe_double + 1) / 256) * 255;

                        // Written at 1023 − index, so the rising polynomial becomes a falling
                        // table.
                        rampe[1023 - cnt] = (UInt16)rampe_double;
                    }
                    break;
            }

            for (cnt = 0; cnt < 1024; cnt++)
            {
                bremsrampe_rampen_integral += rampe[cnt];
            }

            UInt32 summe;
            UInt16[] rampe_integral = new UInt16[1024];
            summe = 0;
            for (cnt = 0; cnt < 1024; cnt++)
            {
                summe += rampe[1023 - cnt];
                rampe_integral[1023 - cnt] = (UInt16)(summe >> 2);
            }

            rampe_double = bremsrampe_rampen_integral * 0.0032;
            bremsrampe_rampen_integral = (int)rampe_double;
            Berechne_konstanten();
        }


        /// <summary>
        /// Konstante1 = (start integral·start length + brake integral·brake length)/409; for
        /// example, both integrals 500 and both lengths 190 give 190000/409 = 464. Konstante2 is
        /// the cube root of (|v_max|·2^16)/Konstante1², scaled by 256, with the division done on
        /// integers first. With v_max 12253 this gives 803012608/215296 = 3729, whose cube root of
        /// about 15.5 yields about 3970.
        /// </summary>
        private void Berechne_konstanten()
        {
            UInt32 p;
            UInt32 startw;
            double temp_double;

            p = 0;
            startw = (UInt32)(System.Math.Abs(v_max) << 16);

            p = (uint)(startrampe_rampen_integral * max_laenge.max_laenge_0_start);
            p += (uint)(bremsrampe_rampen_integral * max_laenge.max_laenge_0_brems);
            p /= 409;
            dynamikkonstanten.Konstante1 = p;

            p = p * p;
            temp_double = startw / p;
            temp_double = Math.Log(temp_double);
            temp_double /= 3;
            temp_double = Math.Exp(temp_double);

            dynamikkonstanten.Konstante2 = (UInt16)(temp_double * 256);
        }

    }
}
