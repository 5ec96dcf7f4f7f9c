/*
 * Builds a lookup table that maps an integer key to an entry holding both a range read from a
 * script loader and a binding held by this class. BuildTable walks a fixed list of loader-member
 * and binding pairs. For each pair, a local helper computes the key from the range and stores the
 * two halves together. Every range is read from the loader during this one call, so the table
 * reflects the loader's state at that moment.
 */
using System.Collections.Generic;

internal sealed partial class BindingRegistry
{
    /// <summary>
    /// The method is static, so the bindings it pairs are static members of this class. A null
    /// loader throws NullReferenceException on the first member access. Each call creates a new
    /// dictionary, so repeated calls share no state.
    /// </summary>
    private static Dictionary<int, TableEntry> BuildTable(ScriptLoader loader)
    {
        // The 205 Add calls below stay under the initial capacity of 256, so the dictionary never
        // resizes while it fills. Adding more than 256 pairs would still work, but it would
        // trigger a regrowth.
        Dictionary<int, TableEntry> result = new Dictionary<int, TableEntry>(256);

        // This local function closes over result, so each call writes straight into the table
        // being built without passing the table around.
        void Add(TableRange range, Binding binding)
        {
            // The key comes from the range itself, not from its position in the list.
            // Dictionary.Add throws ArgumentException when two ranges yield the same key, which
            // aborts the whole build, so any new pairing must produce a key not already used. The
            // entry keeps the range as well as the binding, so a lookup by key returns both.
            result.Add(range.afs(), new TableEntry(range, binding));
        }

        // Each line pairs one loader member with one binding. The pairing, not the order of lines,
        // decides what a key resolves to. Swapping two bindings between lines silently changes
        // lookups, while reordering whole lines leaves key lookups unchanged.
        Add(loader.kd, bxy);
        Add(loader.pt, bzf);
        Add(loader.mk, bye);
        Add(loader.kt, ccv);
        Add(loader.ib, bzg);
        Add(loader.nx, car);
        Add(loader.om, cab);
        Add(loader.la, bsk);
        Add(loader.lj, byu);
        Add(loader.ny, bwo);
        Add(loader.kx, bst);
        Add(loader.nm, cat);
        Add(loader.jy, buo);
        Add(loader.ln, bwi);
        Add(loader.kg, ccf);
        Add(loader.ne, brq);
        Add(loader.mq, ccz);
        Add(loader.oa, bry);
        Add(loader.le, cax);
        Add(loader.kn, byo);
        Add(loader.pn, btd);
        Add(loader.ji, bxu);
        Add(loader.lu, bze);
        Add(loader.iz, byy);
        Add(loader.iq, bxl);
        Add(loader.pv, buz);
        Add(loader.ma, cbd);
        Add(loader.mv, ccp);
        Add(loader.jg, bsq);
        Add(loader.oh, bso);
        Add(loader.im, bxn);
        Add(loader.ic, bux);
        Add(loader.pi, bvw);
        Add(loader.px, cbf);
        Add(loader.ih, bqp);
        Add(loader.oj, btm);
        Add(loader.pa, bqk);
        Add(loader.ja, cct);
        Add(loader.ph, bzn);
        Add(loader.pq, bvv);
        Add(loader.mp, buf);
        Add(loader.nj, bsf);
        Add(loader.na, bzi);
        Add(loader.oq, bwp);
        Add(loader.ou, cam);
        Add(loader.kr, cco);
        Add(loader.ow, bvg);
        Add(loader.po, bpv);
        Add(loader.jn, cai);
        Add(loader.jq, cdm);
        Add(loader.ht, cbu);
        Add(loader.lc, btk);
        Add(loader.nw, cdc);
        Add(loader.nu, byj);
        Add(loader.kz, bzb);
        Add(loader.jp, ccl);
        Add(loader.lt, bwl);
        Add(loader.je, bwh);
        Add(loader.ld, bwa);
        Add(loader.jc, bus);
        Add(loader.nk, bwz);
        Add(loader.ip, bwe);
        Add(loader.mz, cbj);
        Add(loader.np, ccy);
        Add(loader.jm, brz);
        Add(loader.hx, cdi);
        Add(loader.nq, bqr);
        Add(loader.pw, bta);
        Add(loader.mm, brk);
        Add(loader.ms, cdg);
        Add(loader.me, brc);
        Add(loader.jx, cao);
        Add(loader.nh, bzv);
        Add(loader.pp, brr);
        Add(loader.ky, bqo);
        Add(loader.mr, brs);
        Add(loader.hw, brb);
        Add(loader.iv, bzt);
        Add(loader.oz, byg);
        Add(loader.kw, bul);
        Add(loader.jb, bth);
        Add(loader.mw, bqf);
        Add(loader.ps, bwq);
        Add(loader.pb, bxc);
        Add(loader.ls, buh);
        Add(loader.iu, byw);
        Add(loader.pl, bqt);
        Add(loader.qa, cca);
        Add(loader.nt, bra);
        Add(loader.hz, cdk);
        Add(loader.py, cby);
        Add(loader.lr, but);
        Add(loader.no, bse);
        Add(loader.jz, byh);
        Add(loader.lm, cbi);
        Add(loader.ku, bzs);
        Add(loader.mi, bti);
        Add(loader.oo, bty);
        Add(loader.ka, bqn);
        Add(loader.kc, bzx);
        Add(loader.io, bpz);
        Add(loader.mx, cbs);
        // If any step in this list throws, the partly filled dictionary is discarded and nothing
        // is returned, so a caller never sees a table with only some of the pairings.
        Add(loader.ki, bwk);
        Add(loader.oc, bwm);
        Add(loader.km, cas);
        Add(loader.mg, bvl);
        Add(loader.nv, cck);
        Add(loader.ik, bzy);
        Add(loader.of, buu);
        Add(loader.jv, bwv);
        Add(loader.il, cch);
        Add(loader.nf, bzp);
        Add(loader.ot, cbk);
        Add(loader.ly, cbm);
        Add(loader.hv, bua);
        Add(loader.ig, bzq);
        Add(loader.lw, bps);
        Add(loader.hq, bzo);
        Add(loader.it, bqh);
        Add(loader.pz, cbr);
        Add(loader.mh, cac);
        Add(loader.hu, byp);
        Add(loader.pd, bqd);
        Add(loader.ir, cbc);
        Add(loader.hy, bql);
        Add(loader.hr, cbq);
        Add(loader.mj, cdd);
        Add(loader.kv, bsw);
        Add(loader.kh, bya);
        Add(loader.pu, btt);
        Add(loader.mu, bwt);
        Add(loader.ns, buj);
        Add(loader.jw, bxi);
        Add(loader.lq, btg);
        Add(loader.kk, bxp);
        Add(loader.mf, bwc);
        Add(loader.mn, byt);
        Add(loader.jh, bur);
        Add(loader.hp, bqe);
        Add(loader.kp, bwb);
        Add(loader.lv, ccq);
        Add(loader.ij, bqg);
        Add(loader.oi, buc);
        Add(loader.lz, byr);
        Add(loader.pe, btn);
        Add(loader.lp, bxd);
        Add(loader.jf, bvf);
        Add(loader.iw, brj);
        Add(loader.mt, caq);
        Add(loader.lf, byv);
        Add(loader.kb, bzh);
        Add(loader.qb, btx);
        Add(loader.ix, bqi);
        Add(loader.lk, cdl);
        Add(loader.lg, bqw);
        Add(loader.mo, caz);
        Add(loader.lo, brd);
        Add(loader.pm, buk);
        Add(loader.jo, bsy);
        Add(loader.kl, bss);
        Add(loader.mb, bsi);
        Add(loader.ju, cak);
        Add(loader.ol, bqx);
        Add(loader.ll, bun);
        Add(loader.ke, brg);
        Add(loader.jd, cbz);
        Add(loader.nn, byi);
        Add(loader.mc, bvt);
        Add(loader.nb, cap);
        Add(loader.oy, bzk);
        Add(loader.id, btl);
        Add(loader.ml, cdf);
        Add(loader.ov, btq);
        Add(loader.nr, brf);
        Add(loader.os, bqv);
        Add(loader.lh, bzc);
        Add(loader.op, bzd);
        Add(loader.pk, cbe);
        Add(loader.ox, cbx);
        Add(loader.ob, bwd);
        Add(loader.jr, cbg);
        Add(loader.ia, bvn);
        Add(loader.lx, bwf);
        Add(loader.pr, bro);
        Add(loader.oe, brm);
        Add(loader.iy, ccm);
        Add(loader.ko, bsd);
        Add(loader.ks, bxj);
        Add(loader.od, brx);
        Add(loader.ie, btb);
        Add(loader.md, cbo);
        Add(loader.js, bxm);
        Add(loader.lb, bsp);
        Add(loader.nc, byz);
        Add(loader.jt, bqb);
        Add(loader.ii, bqq);
        Add(loader.ni, bpw);
        Add(loader.ok, bzz);
        Add(loader.hs, bzw);
        Add(loader.kj, bzu);
        Add(loader.ng, bte);
        Add(loader.jl, cbt);
        Add(loader.pf, cce);
        Add(loader.pj, bqs);
        // This is the last pairing. Once it is added, the table holds one entry for each line
        // above, since a duplicate key would have ended the build with an exception.
        Add(loader.og, bwy);

        // The table is returned as a mutable Dictionary, so callers can add or remove entries.
        // This method keeps no reference to it after returning.
        return result;
    }
}
