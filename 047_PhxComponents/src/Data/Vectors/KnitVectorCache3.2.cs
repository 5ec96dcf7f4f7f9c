/*
 * Picks a top and a bottom fill colour for one SymbolId and hands both back through out
 * parameters, as a private helper of the static partial class KnitVectorCache3. The pair is
 * decided by a first-match chain: six paired enum ranges, then one numeric range tested on the id
 * cast to ushort, then a switch over single members. Anything matched nowhere keeps the
 * transparent default set on entry. No state is shared between calls, because every colour is a
 * local or a literal built afresh each time. Since most tests are ranges, the numeric order of
 * SymbolId members decides which branch an id lands in.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Vectors{

    public static partial class KnitVectorCache3
    {
        /// <summary>
        /// The out parameters come in the order bottom, then top, which is the reverse of the order
        /// the body assigns them. Callers must pass their variables in that order, or the two
        /// halves swap. With no access modifier the method is private, so only code in
        /// KnitVectorCache3's partial parts can call it. For an id in the first range both outputs
        /// come back as (105, 107, 252). For an id matched nowhere both come back as
        /// Color.Transparent.
        /// </summary>
        static void SetBgBrushes2(out System.Drawing.Color brushBottom, out System.Drawing.Color brushTop, SymbolId symbolId)
        {
            // Both outputs start transparent so that every path has assigned them before return.
            // The switch below has no default, and an unlisted id leaves it without touching
            // either out parameter. Without these two lines the compiler would reject the method.
            brushBottom = System.Drawing.Color.Transparent;
            // Transparent has alpha 0, while every FromArgb(r, g, b) colour below gets alpha 255
            // and every named colour used is opaque. Both outputs being transparent therefore
            // happens only for an id that no branch matched.
            brushTop = System.Drawing.Color.Transparent;

            // The three-argument FromArgb takes red, green and blue and fixes alpha at 255. These
            // locals are rebuilt on each call. Several switch cases further down repeat the same
            // triples as literals instead of reading the locals, so editing a local changes only
            // the branches that reference it by name.
            System.Drawing.Color blue = System.Drawing.Color.FromArgb(105, 107, 252);
            // red is read only by the ZwirnerIStichRot branch. PolPatRowLengthViewer84 and the
            // Selection/CollarHighlight1 cases use their own literals instead.
            System.Drawing.Color red = System.Drawing.Color.FromArgb(255, 192, 192);
            // grey is the top of the ZwirnerIStichGrau branch and the bottom of the
            // ZwirnerIStichWeiss branch, so changing it alters both two-tone pairs at once.
            System.Drawing.Color grey = System.Drawing.Color.FromArgb(192, 192, 192);

            // TGblue and TGBlack are read by the range branches and also by the four
            // half-transparent cases in the switch. A change here reaches all of them, but not the
            // literal copies used by PolPatRowLengthViewer73 to 75 and PolPatVariantWhDNs.
            System.Drawing.Color TGblue = System.Drawing.Color.FromArgb(90, 116, 182);
            System.Drawing.Color TGBlack = System.Drawing.Color.FromArgb(68, 87, 137);
            // TGOrange holds the same triple as grey, (192, 192, 192). Only this value reaches the
            // output, as the bottom of the ZwirnerEStichWeiss branch.
            System.Drawing.Color TGOrange = System.Drawing.Color.FromArgb(192, 192, 192);

            // TGred and TGred2 are each read by exactly one branch: TGred as the bottom of the
            // ZwirnerEStichGrau branch, and TGred2 as the top of the ZwirnerEStichWeiss branch.
            System.Drawing.Color TGred = System.Drawing.Color.FromArgb(255, 202, 202);
            System.Drawing.Color TGred2 = System.Drawing.Color.FromArgb(235, 172, 172);

            // Each condition is two inclusive ranges joined by ||. Because && binds tighter than
            // ||, it reads as (first range) || (second range). The comparisons use SymbolId's
            // underlying numbers, so an id belongs to a range only by its numeric position between
            // the named endpoints. Inserting or renumbering enum members moves ids into or out of
            // a branch. Branches are tried top to bottom and the first hit wins, so an id lying in
            // two ranges takes the earlier colour.
            if (symbolId >= SymbolId.ZwirnerIStichBlauBlue && symbolId <= SymbolId.ZwirnerIStichBlauRot || symbolId >= SymbolId.ValueSymbolBlueBlue && symbolId <= SymbolId.ValueSymbolBlueRot)
            {
                // Top and bottom are equal here, giving one solid fill. The same (105, 107, 252)
                // triple reappears as a literal for the four K2B cases in the switch.
                brushTop = blue;
                brushBottom = blue;
            }
            else if (symbolId >= SymbolId.ZwirnerIStichGrauBlau && symbolId <= SymbolId.ZwirnerIStichGrauGrau || symbolId >= SymbolId.ValueSymbolGreyBlue && symbolId <= SymbolId.ValueSymbolGreyGrey)
            {
                // This is a two-tone result: grey (192, 192, 192) on top and TGblue (90, 116, 182)
                // below. PolPatRowLengthViewer74 in the switch yields exactly this pair from its
                // own literals.
                brushTop = grey;
                brushBottom = TGblue;
            }
            else if (symbolId >= SymbolId.ZwirnerIStichWeissBlau && symbolId <= SymbolId.ZwirnerIStichWeissWeiss || symbolId >= SymbolId.ValueSymbolBlackBlue && symbolId <= SymbolId.ValueSymbolBlackWhite)
            {
                // TGBlack (68, 87, 137) goes on top and grey below. PolPatRowLengthViewer75 writes
                // the identical pair as literals, so it does not follow edits made here.
                brushTop = TGBlack;
                brushBottom = grey;
            }
            else if (symbolId >= SymbolId.ZwirnerIStichRotBlau && symbolId <= SymbolId.ZwirnerIStichRotRot || symbolId >= SymbolId.ValueSymbolRedBlue && symbolId <= SymbolId.ValueSymbolRedRed)
            {
                // Both halves get red (255, 192, 192). Unlike the two branches above, no switch
                // case reproduces this branch's pair through the locals.
                brushTop = red;
                brushBottom = red;
            }
            else if (symbolId >= SymbolId.ZwirnerEStichGrauBlau && symbolId <= SymbolId.ZwirnerEStichGrauGrau || symbolId >= SymbolId.ValueTriangleGreyBlue && symbolId <= SymbolId.ValueRautaGreyGrey)
            {
                // The second range here runs from a ValueTriangle member to a ValueRauta member.
                // Which ids it covers, including any members numbered between those two families,
                // depends only on their numeric order in SymbolId.
                brushTop = grey;
                brushBottom = TGred;
            }
            else if (symbolId >= SymbolId.ZwirnerEStichWeissBlau && symbolId <= SymbolId.ZwirnerEStichWeissWeiss || symbolId >= SymbolId.ValueTriangleWhiteBlue && symbolId <= SymbolId.ValueRautaWhiteWhite)
            {
                // TGred2 (235, 172, 172) goes on top and TGOrange, whose value is the grey triple,
                // below. As in the previous branch, the second range spans from a ValueTriangle
                // endpoint to a ValueRauta endpoint.
                brushTop = TGred2;
                brushBottom = TGOrange;
            }
            else if (2601 <= (ushort)symbolId && (ushort)symbolId <= 2699)
            {
                brushTop = System.Drawing.Color.FromArgb(226, 204, 156);
                brushBottom = System.Drawing.Color.FromArgb(226, 204, 156);
            }
            else
            {
                // The switch is reached only when no range test matched. Every case ends in break,
                // so a listed id gets exactly one pair, and with no default an unlisted id keeps
                // the transparent start values. A case whose value lies inside one of the ranges
                // above, or inside 2601..2699, can never run. Adding a case therefore takes effect
                // only for ids outside those ranges.
                switch (symbolId)
                {

                    // These stacked labels all fall into one body that paints DarkBlue on both
                    // halves. The family is listed member by member rather than as a range, so a
                    // member missing from this list gets no colour here and leaves the switch
                    // transparent.
                    case SymbolId.PolPatView1WAdr1TransGew1:
                    case SymbolId.PolPatView1WAdr1WatchGew1:
                    case SymbolId.PolPatView1WAdr1PreSelGew1:
                    case SymbolId.PolPatView1WAdr2TransGew1:
                    case SymbolId.PolPatView1WAdr2WatchGew1:
                    case SymbolId.PolPatView1WAdr2PreSelGew1:
                    case SymbolId.PolPatView2WAdr1TransGew1:
                    case SymbolId.PolPatView2WAdr1WatchGew1:
                    case SymbolId.PolPatView2WAdr1PreSelGew1:
                    case SymbolId.PolPatView2WAdr2TransGew1:
                    case SymbolId.PolPatView2WAdr2WatchGew1:
                    case SymbolId.PolPatView2WAdr2PreSelGew1:
                    case SymbolId.PolPatView3WAdr1TransGew1:
                    case SymbolId.PolPatView3WAdr1WatchGew1:
                    case SymbolId.PolPatView3WAdr1PreSelGew1:
                    case SymbolId.PolPatView3WAdr2TransGew1:
                    case SymbolId.PolPatView3WAdr2WatchGew1:
                    case SymbolId.PolPatView3WAdr2PreSelGew1:
                    case SymbolId.PolPatView4WAdr1PreSelGew1:
                    case SymbolId.PolPatView4WAdr2TransGew1:
                    case SymbolId.PolPatView4WAdr2WatchGew1:
                    case SymbolId.PolPatView4WAdr2PreSelGew1:
                    case SymbolId.PolPatView5WAdr1TransGew1:
                    case SymbolId.PolPatView5WAdr1WatchGew1:
                    case SymbolId.PolPatView5WAdr1PreSelGew1:
                    case SymbolId.PolPatView5WAdr2WatchGew1:
                    case SymbolId.PolPatView5WAdr2PreSelGew1:
                    case SymbolId.PolPatView6WAdr1TransGew1:
                    case SymbolId.PolPatView6WAdr1WatchGew1:
                    case SymbolId.PolPatView6WAdr1PreSelGew1:
                    case SymbolId.PolPatView6WAdr2TransGew1:
                    case SymbolId.PolPatView6WAdr2PreSelGew1:
                    case SymbolId.PolPatView7WAdr1TransGew1:
                    case SymbolId.PolPatView7WAdr1WatchGew1:
                    case SymbolId.PolPatView7WAdr1PreSelGew1:
                    case SymbolId.PolPatView7WAdr2WatchGew1:
                    case SymbolId.PolPatView7WAdr2PreSelGew1:
                    case SymbolId.PolPatView8WAdr1TransGew1:
                    case SymbolId.PolPatView8WAdr1WatchGew1:
                    case SymbolId.PolPatView8WAdr1PreSelGew1:
                    case SymbolId.PolPatView8WAdr2TransGew1:
                    case SymbolId.PolPatView8WAdr2WatchGew1:
                    case SymbolId.PolPatView8WAdr2PreSelGew1:
                    case SymbolId.PolPatView9WAdr1TransGew1:
                    case SymbolId.PolPatView9WAdr1PreSelGew1:
                    case SymbolId.PolPatView9WAdr2TransGew1:
                    case SymbolId.PolPatView9WAdr2WatchGew1:
                    case SymbolId.PolPatView9WAdr2PreSelGew1:
                    case SymbolId.PolPatView10WAdr1TransGew1:
                    case SymbolId.PolPatView10WAdr1WatchGew1:
                    case SymbolId.PolPatView10WAdr1PreSelGew1:
                    case SymbolId.PolPatView10WAdr2TransGew1:
                    case SymbolId.PolPatView10WAdr2WatchGew1:
                    case SymbolId.PolPatView10WAdr2PreSelGew1:
                    case SymbolId.PolPatView11WAdr1TransGew1:
                    case SymbolId.PolPatView11WAdr1WatchGew1:
                    case SymbolId.PolPatView11WAdr1PreSelGew1:
                    case SymbolId.PolPatView11WAdr2TransGew1:
                    case SymbolId.PolPatView11WAdr2WatchGew1:
                    case SymbolId.PolPatView11WAdr2PreSelGew1:
                    case SymbolId.PolPatView12WAdr1TransGew1:
                    case SymbolId.PolPatView12WAdr1WatchGew1:
                    case SymbolId.PolPatView12WAdr1PreSelGew1:
                    case SymbolId.PolPatView12WAdr2TransGew1:
                    case SymbolId.PolPatView12WAdr2WatchGew1:
                    case SymbolId.PolPatView12WAdr2PreSelGew1:
                    // The Teilung and Variant labels below join the same DarkBlue body. Stacked
                    // empty labels in C# share one section, so their order within the group has no
                    // effect.
                    case SymbolId.PolPatTeilungM:
                    case SymbolId.PolPatTeilungO:
                    case SymbolId.PolPatVariantWhStd:
                    case SymbolId.PolPatVariantWhT:
                    case SymbolId.PolPatVariantWhTr:
                    case SymbolId.PolPatVariantWhA:
                    case SymbolId.PolPatVariantWhM:
                    case SymbolId.PolPatVariantWhBSN:
                    case SymbolId.PolPatVariantWhBSG:
                    case SymbolId.PolPatVariantWhBKN:
                    case SymbolId.PolPatVariantWhBKG:
                    case SymbolId.PolPatVariantWhWN:
                    case SymbolId.PolPatVariantWhWG:
                    case SymbolId.PolPatVariantErrorUnwanted:
                        // DarkBlue is a named known colour. System.Drawing.Color equality also
                        // compares how a colour was created, so Color.DarkBlue and an FromArgb
                        // value with the same RGB are not ==. Code that compares these outputs
                        // should therefore not mix the two forms.
                        brushTop = System.Drawing.Color.DarkBlue;
                        brushBottom = System.Drawing.Color.DarkBlue;
                        break;
                    // The four Transfer members give Gray on top and DarkBlue below.
                    // PolPatTransferKOT, right after, swaps the two halves.
                    case SymbolId.PolPatTransferNml:
                    case SymbolId.PolPatTransferGEH:
                    case SymbolId.PolPatTransferEintrag:
                    case SymbolId.PolPatTransferKON:
                        // Gray and DarkBlue here are the same named colours used elsewhere in this
                        // switch, so they compare equal to those outputs under Color equality.
                        brushTop = System.Drawing.Color.Gray;
                        brushBottom = System.Drawing.Color.DarkBlue;
                        break;
                    case SymbolId.PolPatTransferKOT:
                        brushTop = System.Drawing.Color.DarkBlue;
                        brushBottom = System.Drawing.Color.Gray;
                        break;
                    // The four RechtsMaschen members share the named LightBlue. The LinksMaschen
                    // group next uses the triple (214, 211, 173), so the two groups differ in how
                    // their Color values were created as well as in RGB.
                    case SymbolId.PolPatRechtsMaschen:
                    case SymbolId.PolPatRechtsMaschenTiefTransfer:
                    case SymbolId.PolPatRechtsMaschenHochTransfer:
                    case SymbolId.PolPatRechtsMaschenKoplBewegung:
                        brushTop = System.Drawing.Color.LightBlue;
                        brushBottom = System.Drawing.Color.LightBlue;
                        break;
                    // LinksMaschen has five members, one more than the RechtsMaschen group,
                    // because PolPatLinksMaschenKoplForm also falls into this body.
                    case SymbolId.PolPatLinksMaschen:
                    case SymbolId.PolPatLinksMaschenTiefTransfer:
                    case SymbolId.PolPatLinksMaschenHochTransfer:
                    case SymbolId.PolPatLinksMaschenKoplBewegung:
                    case SymbolId.PolPatLinksMaschenKoplForm:
                        brushTop = System.Drawing.Color.FromArgb(214, 211, 173);
                        brushBottom = System.Drawing.Color.FromArgb(214, 211, 173);
                        break;
                    // The Anschlag pair uses (255, 255, 255) from FromArgb. PolPatWhiteSpace
                    // further down uses Color.White, which has the same RGB but is not equal to
                    // this value under Color equality.
                    case SymbolId.PolPatAnschlag0HE:
                    case SymbolId.PolPatAnschlag1HE:
                        brushTop = System.Drawing.Color.FromArgb(255, 255, 255);
                        brushBottom = System.Drawing.Color.FromArgb(255, 255, 255);
                        break;
                    // The Abschlag pair is a flat (76, 76, 76), equal in all three channels like
                    // the other grey triples in this method.
                    case SymbolId.PolPatAbschlag0VE:
                    case SymbolId.PolPatAbschlag1VE:
                        brushTop = System.Drawing.Color.FromArgb(76, 76, 76);
                        brushBottom = System.Drawing.Color.FromArgb(76, 76, 76);
                        break;
                    // The (0, 0, 255) here matches the literal used for PolPatRowLengthViewer6A,
                    // so the two cannot be told apart by colour.
                    case SymbolId.PolPatKoerperbindung:
                    case SymbolId.PolPatMusterbindung:
                        brushTop = System.Drawing.Color.FromArgb(0, 0, 255);
                        brushBottom = System.Drawing.Color.FromArgb(0, 0, 255);
                        break;
                    // PolPatInterarsie and PolPatRundbindung each have their own body with a
                    // single triple, so either can be retinted without affecting any other id.
                    case SymbolId.PolPatInterarsie:
                        brushTop = System.Drawing.Color.FromArgb(0, 255, 83);
                        brushBottom = System.Drawing.Color.FromArgb(0, 255, 83);
                        break;
                    case SymbolId.PolPatRundbindung:
                        brushTop = System.Drawing.Color.FromArgb(168, 71, 0);
                        brushBottom = System.Drawing.Color.FromArgb(168, 71, 0);
                        break;
                    // PolPatTeilungUeberlagerung has its own triple, while the other Teilung
                    // members fall into the DarkBlue group above.
                    case SymbolId.PolPatTeilungUeberlagerung:
                        brushTop = System.Drawing.Color.FromArgb(238, 0, 238);
                        brushBottom = System.Drawing.Color.FromArgb(238, 0, 238);
                        break;
                    // PolPatRoulier1 and PolPatJacquardNokOhneSchonen share (255, 0, 0). That is
                    // the same triple as PolPatRowLengthViewer7D and PolPatRowLengthViewer8A.
                    case SymbolId.PolPatRoulier1:
                    case SymbolId.PolPatJacquardNokOhneSchonen:
                        brushTop = System.Drawing.Color.FromArgb(255, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(255, 0, 0);
                        break;
                    // PolPatRoulierPrelay has its own triple, separate from the (255, 0, 0) shared
                    // by PolPatRoulier1.
                    case SymbolId.PolPatRoulierPrelay:
                        brushTop = System.Drawing.Color.FromArgb(240, 150, 0);
                        brushBottom = System.Drawing.Color.FromArgb(240, 150, 0);
                        break;

                    // The two Collar cases use triples of their own, distinct from the
                    // PolPatInterarsie and PolPatMusterbindung colours above.
                    case SymbolId.PolPatCollarInterarsie:
                        brushTop = System.Drawing.Color.FromArgb(189, 0, 189);
                        brushBottom = System.Drawing.Color.FromArgb(189, 0, 189);
                        break;
                    case SymbolId.PolPatCollarMusterbindung:
                        brushTop = System.Drawing.Color.FromArgb(149, 45, 68);
                        brushBottom = System.Drawing.Color.FromArgb(149, 45, 68);
                        break;
                    // PolPatSpecialP is a single triple with no counterpart elsewhere in the
                    // method.
                    case SymbolId.PolPatSpecialP:
                        brushTop = System.Drawing.Color.FromArgb(122, 123, 133);
                        brushBottom = System.Drawing.Color.FromArgb(122, 123, 133);
                        break;
                    // Each PolPatColor... case yields one triple for both halves. None of them
                    // reads the locals declared at the top, so each can be edited on its own.
                    case SymbolId.PolPatColorOlive:
                        brushTop = System.Drawing.Color.FromArgb(142, 142, 0);
                        brushBottom = System.Drawing.Color.FromArgb(142, 142, 0);
                        break;
                    case SymbolId.PolPatColorTurquoise:
                        brushTop = System.Drawing.Color.FromArgb(64, 236, 255);
                        brushBottom = System.Drawing.Color.FromArgb(64, 236, 255);
                        break;
                    case SymbolId.PolPatColorYellow:
                        brushTop = System.Drawing.Color.FromArgb(238, 238, 0);
                        brushBottom = System.Drawing.Color.FromArgb(238, 238, 0);
                        break;
                    case SymbolId.PolPatColorLightGreen:
                        brushTop = System.Drawing.Color.FromArgb(153, 255, 153);
                        brushBottom = System.Drawing.Color.FromArgb(153, 255, 153);
                        break;
                    case SymbolId.PolPatColorAubergine:
                        brushTop = System.Drawing.Color.FromArgb(87, 0, 70);
                        brushBottom = System.Drawing.Color.FromArgb(87, 0, 70);
                        break;
                    case SymbolId.PolPatColorLavender:
                        brushTop = System.Drawing.Color.FromArgb(106, 106, 255);
                        brushBottom = System.Drawing.Color.FromArgb(106, 106, 255);
                        break;
                    case SymbolId.PolPatColorGreen:
                        brushTop = System.Drawing.Color.FromArgb(80, 140, 78);
                        brushBottom = System.Drawing.Color.FromArgb(80, 140, 78);
                        break;
                    case SymbolId.PolPatColorMagenta:
                        brushTop = System.Drawing.Color.FromArgb(197, 33, 148);
                        brushBottom = System.Drawing.Color.FromArgb(197, 33, 148);
                        break;
                    case SymbolId.PolPatColorDarkGrey:
                        brushTop = System.Drawing.Color.FromArgb(87, 81, 84);
                        brushBottom = System.Drawing.Color.FromArgb(87, 81, 84);
                        break;
                    case SymbolId.PolPatColorOrange:
                        brushTop = System.Drawing.Color.FromArgb(255, 109, 21);
                        brushBottom = System.Drawing.Color.FromArgb(255, 109, 21);
                        break;
                    case SymbolId.PolPatColorSilver:
                        brushTop = System.Drawing.Color.FromArgb(179, 204, 199);
                        brushBottom = System.Drawing.Color.FromArgb(179, 204, 199);
                        break;
                    case SymbolId.PolPatColorPurple:
                        brushTop = System.Drawing.Color.FromArgb(122, 0, 136);
                        brushBottom = System.Drawing.Color.FromArgb(122, 0, 136);
                        break;

                    // PolPatWhiteSpace, PolPatColorLightGray and the two stitch cutter members use
                    // named colours instead of triples. This matters only to code that compares
                    // results with ==.
                    case SymbolId.PolPatWhiteSpace:
                        brushTop = System.Drawing.Color.White;
                        brushBottom = System.Drawing.Color.White;
                        break;
                    case SymbolId.PolPatColorLightGray:
                        brushTop = System.Drawing.Color.LightGray;
                        brushBottom = System.Drawing.Color.LightGray;
                        break;
                    // The Normal and Inverse stitch cutter members share one body, so their
                    // outputs are identical.
                    case SymbolId.PolPatStitchCutterNormal:
                    case SymbolId.PolPatStitchCutterInverse:
                        brushTop = System.Drawing.Color.Cyan;
                        brushBottom = System.Drawing.Color.Cyan;
                        break;
                    // The RowLengthViewer cases from 63 to 6C form a scale. Red and green start at
                    // 224 and fall by 32 per step while blue stays 255, reaching (0, 0, 255) at
                    // 6A. After that, blue drops to 192 at 6B and 128 at 6C. For example, 66 is
                    // 224 − 3 × 32 = 128 in red and green. Each step is written out by hand;
                    // nothing computes it.
                    case SymbolId.PolPatRowLengthViewer63:
                        brushTop = System.Drawing.Color.FromArgb(224, 224, 255);
                        brushBottom = System.Drawing.Color.FromArgb(224, 224, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer64:
                        brushTop = System.Drawing.Color.FromArgb(192, 192, 255);
                        brushBottom = System.Drawing.Color.FromArgb(192, 192, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer65:
                        brushTop = System.Drawing.Color.FromArgb(160, 160, 255);
                        brushBottom = System.Drawing.Color.FromArgb(160, 160, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer66:
                        brushTop = System.Drawing.Color.FromArgb(128, 128, 255);
                        brushBottom = System.Drawing.Color.FromArgb(128, 128, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer67:
                        brushTop = System.Drawing.Color.FromArgb(96, 96, 255);
                        brushBottom = System.Drawing.Color.FromArgb(96, 96, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer68:
                        brushTop = System.Drawing.Color.FromArgb(64, 64, 255);
                        brushBottom = System.Drawing.Color.FromArgb(64, 64, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer69:
                        brushTop = System.Drawing.Color.FromArgb(32, 32, 255);
                        brushBottom = System.Drawing.Color.FromArgb(32, 32, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer6A:
                        brushTop = System.Drawing.Color.FromArgb(0, 0, 255);
                        brushBottom = System.Drawing.Color.FromArgb(0, 0, 255);
                        break;
                    case SymbolId.PolPatRowLengthViewer6B:
                        brushTop = System.Drawing.Color.FromArgb(0, 0, 192);
                        brushBottom = System.Drawing.Color.FromArgb(0, 0, 192);
                        break;
                    case SymbolId.PolPatRowLengthViewer6C:
                        brushTop = System.Drawing.Color.FromArgb(0, 0, 128);
                        brushBottom = System.Drawing.Color.FromArgb(0, 0, 128);
                        break;
                    // NoLimit is two-tone: (120, 255, 120) on top over (200, 0, 200) below.
                    case SymbolId.PolPatRowLengthViewerNoLimit:
                        brushTop = System.Drawing.Color.FromArgb(120, 255, 120);
                        brushBottom = System.Drawing.Color.FromArgb(200, 0, 200);
                        break;
                    // The two Unknown cases each take one of the NoLimit colours on both halves:
                    // Unknown6C takes the top one, and Unknown6D the bottom one.
                    case SymbolId.PolPatRowLengthViewerUnknown6C:
                        brushTop = System.Drawing.Color.FromArgb(120, 255, 120);
                        brushBottom = System.Drawing.Color.FromArgb(120, 255, 120);
                        break;
                    case SymbolId.PolPatRowLengthViewerUnknown6D:
                        brushTop = System.Drawing.Color.FromArgb(200, 0, 200);
                        brushBottom = System.Drawing.Color.FromArgb(200, 0, 200);
                        break;

                    // Cases 73 to 75 repeat, as literals, pairs that the range branches build from
                    // locals. 73 is TGBlack's triple over TGblue's, 74 matches the
                    // ZwirnerIStichGrau pair, and 75 matches the ZwirnerIStichWeiss pair. Edits to
                    // the locals do not carry over to these.
                    case SymbolId.PolPatRowLengthViewer73:
                        brushTop = System.Drawing.Color.FromArgb(68, 87, 137);
                        brushBottom = System.Drawing.Color.FromArgb(90, 116, 182);
                        break;
                    case SymbolId.PolPatRowLengthViewer74:
                        brushTop = System.Drawing.Color.FromArgb(192, 192, 192);
                        brushBottom = System.Drawing.Color.FromArgb(90, 116, 182);
                        break;
                    case SymbolId.PolPatRowLengthViewer75:
                        brushTop = System.Drawing.Color.FromArgb(68, 87, 137);
                        brushBottom = System.Drawing.Color.FromArgb(192, 192, 192);
                        break;
                    // 76 and 77 are single-colour cases stepping down by 20 in every channel, from
                    // (220, 180, 180) to (200, 160, 160).
                    case SymbolId.PolPatRowLengthViewer76:
                        brushTop = System.Drawing.Color.FromArgb(220, 180, 180);
                        brushBottom = System.Drawing.Color.FromArgb(220, 180, 180);
                        break;
                    case SymbolId.PolPatRowLengthViewer77:
                        brushTop = System.Drawing.Color.FromArgb(200, 160, 160);
                        brushBottom = System.Drawing.Color.FromArgb(200, 160, 160);
                        break;
                    // 7C and 7D use (0, 255, 0) and (255, 0, 0); the latter is also produced by
                    // PolPatRoulier1 and PolPatRowLengthViewer8A.
                    case SymbolId.PolPatRowLengthViewer7C:
                        brushTop = System.Drawing.Color.FromArgb(0, 255, 0);
                        brushBottom = System.Drawing.Color.FromArgb(0, 255, 0);
                        break;
                    case SymbolId.PolPatRowLengthViewer7D:
                        brushTop = System.Drawing.Color.FromArgb(255, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(255, 0, 0);
                        break;

                    // Cases 83 to 8E form a second scale. Red stays at 255 while green and blue
                    // fall from 224 by 32 per step to 0 at 8A. From 8B on, red itself drops to
                    // 192, 128, 64 and then 32. For example, 86 has green and blue at 224 − 3 × 32
                    // = 128.
                    case SymbolId.PolPatRowLengthViewer83:
                        brushTop = System.Drawing.Color.FromArgb(255, 224, 224);
                        brushBottom = System.Drawing.Color.FromArgb(255, 224, 224);
                        break;
                    case SymbolId.PolPatRowLengthViewer84:
                        brushTop = System.Drawing.Color.FromArgb(255, 192, 192);
                        brushBottom = System.Drawing.Color.FromArgb(255, 192, 192);
                        break;
                    case SymbolId.PolPatRowLengthViewer85:
                        brushTop = System.Drawing.Color.FromArgb(255, 160, 160);
                        brushBottom = System.Drawing.Color.FromArgb(255, 160, 160);
                        break;
                    case SymbolId.PolPatRowLengthViewer86:
                        brushTop = System.Drawing.Color.FromArgb(255, 128, 128);
                        brushBottom = System.Drawing.Color.FromArgb(255, 128, 128);
                        break;
                    case SymbolId.PolPatRowLengthViewer87:
                        brushTop = System.Drawing.Color.FromArgb(255, 96, 96);
                        brushBottom = System.Drawing.Color.FromArgb(255, 96, 96);
                        break;
                    case SymbolId.PolPatRowLengthViewer88:
                        brushTop = System.Drawing.Color.FromArgb(255, 64, 64);
                        brushBottom = System.Drawing.Color.FromArgb(255, 64, 64);
                        break;
                    case SymbolId.PolPatRowLengthViewer89:
                        brushTop = System.Drawing.Color.FromArgb(255, 32, 32);
                        brushBottom = System.Drawing.Color.FromArgb(255, 32, 32);
                        break;
                    case SymbolId.PolPatRowLengthViewer8A:
                        brushTop = System.Drawing.Color.FromArgb(255, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(255, 0, 0);
                        break;
                    case SymbolId.PolPatRowLengthViewer8B:
                        brushTop = System.Drawing.Color.FromArgb(192, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(192, 0, 0);
                        break;
                    case SymbolId.PolPatRowLengthViewer8C:
                        brushTop = System.Drawing.Color.FromArgb(128, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(128, 0, 0);
                        break;
                    case SymbolId.PolPatRowLengthViewer8D:
                        brushTop = System.Drawing.Color.FromArgb(64, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(64, 0, 0);
                        break;
                    case SymbolId.PolPatRowLengthViewer8E:
                        brushTop = System.Drawing.Color.FromArgb(32, 0, 0);
                        brushBottom = System.Drawing.Color.FromArgb(32, 0, 0);
                        break;
                    // 8F does not continue the scale and gives a flat (160, 160, 160) instead.
                    case SymbolId.PolPatRowLengthViewer8F:
                        brushTop = System.Drawing.Color.FromArgb(160, 160, 160);
                        brushBottom = System.Drawing.Color.FromArgb(160, 160, 160);
                        break;

                    // All four K2B members get the same triple as the local blue, written out as a
                    // literal, so they match the first range branch only while both are kept in
                    // step.
                    case SymbolId.PolPatK2BGew1:
                    case SymbolId.PolPatK2BGew2:
                    case SymbolId.PolPatK2BGew3:
                    case SymbolId.PolPatK2BGew4:
                        brushTop = System.Drawing.Color.FromArgb(105, 107, 252);
                        brushBottom = System.Drawing.Color.FromArgb(105, 107, 252);
                        break;
                    // CollarHighlight uses the named Yellow, while CollarHighlight2 uses a
                    // separate triple, (200, 200, 0).
                    case SymbolId.PolPatCollarHighlight:
                        brushTop = System.Drawing.Color.Yellow;
                        brushBottom = System.Drawing.Color.Yellow;
                        break;
                    // PolPatSelection and PolPatCollarHighlight1 share one body, so changing the
                    // colour for either changes it for both.
                    case SymbolId.PolPatSelection:
                    case SymbolId.PolPatCollarHighlight1:
                        brushTop = System.Drawing.Color.FromArgb(255, 128, 128);
                        brushBottom = System.Drawing.Color.FromArgb(255, 128, 128);
                        break;
                    case SymbolId.PolPatCollarHighlight2:
                        brushTop = System.Drawing.Color.FromArgb(200, 200, 0);
                        brushBottom = System.Drawing.Color.FromArgb(200, 200, 0);
                        break;

                    // PolPatVariantWhDNs repeats the PolPatRowLengthViewer73 pair, TGBlack's
                    // triple over TGblue's, again as literals.
                    case SymbolId.PolPatVariantWhDNs:
                        brushTop = System.Drawing.Color.FromArgb(68, 87, 137);
                        brushBottom = System.Drawing.Color.FromArgb(90, 116, 182);
                        break;
                    case SymbolId.PolPatVariantWhOS:
                        brushTop = System.Drawing.Color.FromArgb(255, 128, 0);
                        brushBottom = System.Drawing.Color.FromArgb(255, 128, 0);
                        break;
                    // The three Gew cases combine (166, 160, 58) with White. Gew1 uses the triple
                    // on both halves, Gew2 puts White on top, and Gew3 puts White below.
                    case SymbolId.PolPatVariantWhGew1:
                        brushTop = System.Drawing.Color.FromArgb(166, 160, 58);
                        brushBottom = System.Drawing.Color.FromArgb(166, 160, 58);
                        break;
                    case SymbolId.PolPatVariantWhGew2:
                        brushTop = System.Drawing.Color.White;
                        brushBottom = System.Drawing.Color.FromArgb(166, 160, 58);
                        break;
                    case SymbolId.PolPatVariantWhGew3:
                        brushTop = System.Drawing.Color.FromArgb(166, 160, 58);
                        brushBottom = System.Drawing.Color.White;
                        break;

                    // All sixteen Adr1 and Adr2 Ok and Nok states listed here share (173, 216,
                    // 230). These outputs alone therefore cannot tell the states apart.
                    case SymbolId.PolPatRowLengthViewerAdr1Ok:
                    case SymbolId.PolPatRowLengthViewerAdr2Ok:
                    case SymbolId.PolPatRowLengthViewerAdr1NokScoli:
                    case SymbolId.PolPatRowLengthViewerAdr2NokScoli:
                    case SymbolId.PolPatRowLengthViewerAdr1NokWatch:
                    case SymbolId.PolPatRowLengthViewerAdr2NokWatch:
                    case SymbolId.PolPatRowLengthViewerAdr1NokWatchOrMixed:
                    case SymbolId.PolPatRowLengthViewerAdr2NokWatchOrMixed:
                    case SymbolId.PolPatRowLengthViewerAdr1NokBlocked:
                    case SymbolId.PolPatRowLengthViewerAdr2NokBlocked:
                    case SymbolId.PolPatRowLengthViewerAdr1NokBlockedOrMixed:
                    case SymbolId.PolPatRowLengthViewerAdr2NokBlockedOrMixed:
                    case SymbolId.PolPatRowLengthViewerAdr1NokWatchBlocked:
                    case SymbolId.PolPatRowLengthViewerAdr2NokWatchBlocked:
                    case SymbolId.PolPatRowLengthViewerAdr1NokWatchBlockedOrMixed:
                    case SymbolId.PolPatRowLengthViewerAdr2NokWatchBlockedOrMixed:
                        brushTop = System.Drawing.Color.FromArgb(173, 216, 230);
                        brushBottom = System.Drawing.Color.FromArgb(173, 216, 230);
                        break;

                    // Each of the six cases in this group maps to a single triple used for both
                    // halves.
                    case SymbolId.PolPatStoretechDarkBlue:
                        brushTop = System.Drawing.Color.FromArgb(81, 180, 178);
                        brushBottom = System.Drawing.Color.FromArgb(81, 180, 178);
                        break;
                    case SymbolId.PolPatStoretechLightBlue:
                        brushTop = System.Drawing.Color.FromArgb(181, 245, 141);
                        brushBottom = System.Drawing.Color.FromArgb(181, 245, 141);
                        break;
                    case SymbolId.PolPatStoretechOrange:
                        brushTop = System.Drawing.Color.FromArgb(114, 237, 39);
                        brushBottom = System.Drawing.Color.FromArgb(114, 237, 39);
                        break;
                    case SymbolId.PolPatStoretechGrey:
                        brushTop = System.Drawing.Color.FromArgb(90, 211, 18);
                        brushBottom = System.Drawing.Color.FromArgb(90, 211, 18);
                        break;
                    case SymbolId.PolPatStoretechYellow:
                        brushTop = System.Drawing.Color.FromArgb(249, 196, 153);
                        brushBottom = System.Drawing.Color.FromArgb(249, 196, 153);
                        break;
                    case SymbolId.PolPatStoretechGreen:
                        brushTop = System.Drawing.Color.FromArgb(193, 132, 132);
                        brushBottom = System.Drawing.Color.FromArgb(193, 132, 132);
                        break;

                    // These two and the pair after the NokViewer block are the only switch cases
                    // that read the locals, and they produce the same pairs. The first leaves the
                    // top transparent over TGblue, and the second puts TGBlack over a transparent
                    // bottom.
                    case SymbolId.PolPatStoretechReplacementColor1:
                        brushTop = System.Drawing.Color.Transparent;
                        brushBottom = TGblue;
                        break;
                    case SymbolId.PolPatStoretechReplacementColor2:
                        brushTop = TGBlack;
                        brushBottom = System.Drawing.Color.Transparent;
                        break;

                    // NokViewerColor1 and NokViewerColor5 share (160, 170, 220), and
                    // NokViewerColor9 at the end of the switch has it too, so these three give
                    // identical output.
                    case SymbolId.PolPatNokViewerColor1:
                        brushTop = System.Drawing.Color.FromArgb(160, 170, 220);
                        brushBottom = System.Drawing.Color.FromArgb(160, 170, 220);
                        break;
                    case SymbolId.PolPatNokViewerColor2:
                        brushTop = System.Drawing.Color.FromArgb(229, 184, 255);
                        brushBottom = System.Drawing.Color.FromArgb(229, 184, 255);
                        break;
                    case SymbolId.PolPatNokViewerColor3:
                        brushTop = System.Drawing.Color.FromArgb(249, 208, 153);
                        brushBottom = System.Drawing.Color.FromArgb(249, 208, 153);
                        break;
                    case SymbolId.PolPatNokViewerColor4:
                        brushTop = System.Drawing.Color.FromArgb(255, 201, 14);
                        brushBottom = System.Drawing.Color.FromArgb(255, 201, 14);
                        break;
                    case SymbolId.PolPatNokViewerColor5:
                        brushTop = System.Drawing.Color.FromArgb(160, 170, 220);
                        brushBottom = System.Drawing.Color.FromArgb(160, 170, 220);
                        break;
                    case SymbolId.PolPatNokViewerColor6:
                        brushTop = System.Drawing.Color.FromArgb(198, 117, 57);
                        brushBottom = System.Drawing.Color.FromArgb(198, 117, 57);
                        break;
                    case SymbolId.PolPatNokViewerColor7:
                        brushTop = System.Drawing.Color.FromArgb(96, 142, 159);
                        brushBottom = System.Drawing.Color.FromArgb(96, 142, 159);
                        break;
                    case SymbolId.PolPatNokViewerColor8:
                        brushTop = System.Drawing.Color.FromArgb(206, 194, 113);
                        brushBottom = System.Drawing.Color.FromArgb(206, 194, 113);
                        break;

                    // These two mirror the replacement-colour pair exactly: transparent over
                    // TGblue, then TGBlack over transparent.
                    case SymbolId.PolPatGFP_Logo_L:
                        brushTop = System.Drawing.Color.Transparent;
                        brushBottom = TGblue;
                        break;
                    case SymbolId.PolPatGFP_Logo_R:
                        brushTop = TGBlack;
                        brushBottom = System.Drawing.Color.Transparent;
                        break;

                    // The thirty palette cases each map to one triple for both halves, with no
                    // formula linking them. Checked pair by pair, every channel of
                    // PaletteColorN+15 is at least the matching channel of PaletteColorN. For
                    // example, 1 is (222, 180, 10) and 16 is (232, 190, 20).
                    case SymbolId.PolPatPaletteColor1:
                        brushTop = System.Drawing.Color.FromArgb(222, 180, 10);
                        brushBottom = System.Drawing.Color.FromArgb(222, 180, 10);
                        break;
                    case SymbolId.PolPatPaletteColor2:
                        brushTop = System.Drawing.Color.FromArgb(255, 153, 51);
                        brushBottom = System.Drawing.Color.FromArgb(255, 153, 51);
                        break;
                    case SymbolId.PolPatPaletteColor3:
                        brushTop = System.Drawing.Color.FromArgb(227, 92, 47);
                        brushBottom = System.Drawing.Color.FromArgb(227, 92, 47);
                        break;
                    case SymbolId.PolPatPaletteColor4:
                        brushTop = System.Drawing.Color.FromArgb(155, 255, 102);
                        brushBottom = System.Drawing.Color.FromArgb(155, 255, 102);
                        break;
                    case SymbolId.PolPatPaletteColor5:
                        brushTop = System.Drawing.Color.FromArgb(102, 204, 51);
                        brushBottom = System.Drawing.Color.FromArgb(102, 204, 51);
                        break;
                    case SymbolId.PolPatPaletteColor6:
                        brushTop = System.Drawing.Color.FromArgb(49, 164, 49);
                        brushBottom = System.Drawing.Color.FromArgb(49, 164, 49);
                        break;
                    case SymbolId.PolPatPaletteColor7:
                        brushTop = System.Drawing.Color.FromArgb(0, 102, 0);
                        brushBottom = System.Drawing.Color.FromArgb(0, 102, 0);
                        break;
                    case SymbolId.PolPatPaletteColor8:
                        brushTop = System.Drawing.Color.FromArgb(155, 204, 255);
                        brushBottom = System.Drawing.Color.FromArgb(155, 204, 255);
                        break;
                    case SymbolId.PolPatPaletteColor9:
                        brushTop = System.Drawing.Color.FromArgb(0, 155, 255);
                        brushBottom = System.Drawing.Color.FromArgb(0, 155, 255);
                        break;
                    case SymbolId.PolPatPaletteColor10:
                        brushTop = System.Drawing.Color.FromArgb(0, 102, 204);
                        brushBottom = System.Drawing.Color.FromArgb(0, 102, 204);
                        break;
                    case SymbolId.PolPatPaletteColor11:
                        brushTop = System.Drawing.Color.FromArgb(0, 50, 152);
                        brushBottom = System.Drawing.Color.FromArgb(0, 50, 152);
                        break;
                    // Palette 12 to 14 keep red at 255, and 12 and 13 also keep green at 255.
                    // Their counterparts 27 to 29 raise only the channels below 255.
                    case SymbolId.PolPatPaletteColor12:
                        brushTop = System.Drawing.Color.FromArgb(255, 255, 155);
                        brushBottom = System.Drawing.Color.FromArgb(255, 255, 155);
                        break;
                    case SymbolId.PolPatPaletteColor13:
                        brushTop = System.Drawing.Color.FromArgb(255, 255, 0);
                        brushBottom = System.Drawing.Color.FromArgb(255, 255, 0);
                        break;
                    case SymbolId.PolPatPaletteColor14:
                        brushTop = System.Drawing.Color.FromArgb(255, 204, 0);
                        brushBottom = System.Drawing.Color.FromArgb(255, 204, 0);
                        break;
                    case SymbolId.PolPatPaletteColor15:
                        brushTop = System.Drawing.Color.FromArgb(80, 131, 0);
                        brushBottom = System.Drawing.Color.FromArgb(80, 131, 0);
                        break;
                    case SymbolId.PolPatPaletteColor16:
                        brushTop = System.Drawing.Color.FromArgb(232, 190, 20);
                        brushBottom = System.Drawing.Color.FromArgb(232, 190, 20);
                        break;
                    case SymbolId.PolPatPaletteColor17:
                        brushTop = System.Drawing.Color.FromArgb(255, 168, 66);
                        brushBottom = System.Drawing.Color.FromArgb(255, 168, 66);
                        break;
                    case SymbolId.PolPatPaletteColor18:
                        brushTop = System.Drawing.Color.FromArgb(237, 102, 57);
                        brushBottom = System.Drawing.Color.FromArgb(237, 102, 57);
                        break;
                    case SymbolId.PolPatPaletteColor19:
                        brushTop = System.Drawing.Color.FromArgb(170, 255, 117);
                        brushBottom = System.Drawing.Color.FromArgb(170, 255, 117);
                        break;
                    case SymbolId.PolPatPaletteColor20:
                        brushTop = System.Drawing.Color.FromArgb(112, 214, 61);
                        brushBottom = System.Drawing.Color.FromArgb(112, 214, 61);
                        break;
                    case SymbolId.PolPatPaletteColor21:
                        brushTop = System.Drawing.Color.FromArgb(59, 174, 59);
                        brushBottom = System.Drawing.Color.FromArgb(59, 174, 59);
                        break;
                    case SymbolId.PolPatPaletteColor22:
                        brushTop = System.Drawing.Color.FromArgb(10, 112, 10);
                        brushBottom = System.Drawing.Color.FromArgb(10, 112, 10);
                        break;
                    case SymbolId.PolPatPaletteColor23:
                        brushTop = System.Drawing.Color.FromArgb(170, 219, 255);
                        brushBottom = System.Drawing.Color.FromArgb(170, 219, 255);
                        break;
                    case SymbolId.PolPatPaletteColor24:
                        brushTop = System.Drawing.Color.FromArgb(15, 170, 255);
                        brushBottom = System.Drawing.Color.FromArgb(15, 170, 255);
                        break;
                    case SymbolId.PolPatPaletteColor25:
                        brushTop = System.Drawing.Color.FromArgb(10, 112, 214);
                        brushBottom = System.Drawing.Color.FromArgb(10, 112, 214);
                        break;
                    case SymbolId.PolPatPaletteColor26:
                        brushTop = System.Drawing.Color.FromArgb(10, 60, 162);
                        brushBottom = System.Drawing.Color.FromArgb(10, 60, 162);
                        break;
                    case SymbolId.PolPatPaletteColor27:
                        brushTop = System.Drawing.Color.FromArgb(255, 255, 185);
                        brushBottom = System.Drawing.Color.FromArgb(255, 255, 185);
                        break;
                    case SymbolId.PolPatPaletteColor28:
                        brushTop = System.Drawing.Color.FromArgb(255, 255, 30);
                        brushBottom = System.Drawing.Color.FromArgb(255, 255, 30);
                        break;
                    case SymbolId.PolPatPaletteColor29:
                        brushTop = System.Drawing.Color.FromArgb(255, 219, 15);
                        brushBottom = System.Drawing.Color.FromArgb(255, 219, 15);
                        break;
                    case SymbolId.PolPatPaletteColor30:
                        brushTop = System.Drawing.Color.FromArgb(90, 141, 10);
                        brushBottom = System.Drawing.Color.FromArgb(90, 141, 10);
                        break;

                    // NokViewerColor9 sits after the palette cases, away from the other NokViewer
                    // members. Case order inside a switch has no effect, and its triple is the one
                    // NokViewerColor1 and NokViewerColor5 use.
                    case SymbolId.PolPatNokViewerColor9:
                        brushTop = System.Drawing.Color.FromArgb(160, 170, 220);
                        brushBottom = System.Drawing.Color.FromArgb(160, 170, 220);
                        break;
                }
            }
        }
    }
}
