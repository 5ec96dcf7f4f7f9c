#!/usr/bin/env python3
"""Writes LeftOut.props: builds the core project, leaves out every first-commit file that has an
error (with its first error as the reason) and builds again, until the build is clean.

  python3 projects/Dalranix.Cps.Vision/fixpoint.py           start from all files (full run)
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --quick   start from the current list
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --from A.props B.props
                                      start from the files that every given list leaves out
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --grow [FILE...]
                                      start from the current list and try again the given files and
                                      every listed file whose reason names a type or namespace that some built file declares,
                                      repeated while files come in (much faster than a full run)
"""
import os, re, subprocess, sys, html

here = os.path.dirname(os.path.abspath(__file__))
root = os.path.normpath(os.path.join(here, '..', '..'))
props = os.path.join(here, 'LeftOut.props')
err = re.compile(r'^(.*?)\((\d+),\d+\): error (\w+): (.*?)(?: \[[^\]]*\])?$')

def read_list(path=props):
    out = {}
    if os.path.exists(path):
        for m in re.finditer(r'<Compile Remove="\$\(RepoRoot\)([^"]+)" Reason="([^"]*)"', open(path, encoding='utf-8').read()):
            out[m.group(1)] = html.unescape(m.group(2))
    return out

def write_list(left):
    lines = ['<Project>', '  <!-- Written by fixpoint.py: files of the first commit left out of the core for now, each with its first error. -->', '  <ItemGroup>']
    for f in sorted(left):
        lines.append('    <Compile Remove="$(RepoRoot)%s" Reason="%s" />' % (f, html.escape(left[f], quote=True)))
    lines += ['  </ItemGroup>', '</Project>', '']
    open(props, 'w', encoding='utf-8', newline='\n').write('\n'.join(lines))

built = []

def build():
    # The first build restores and builds the stand-ins it references; the later ones build the core alone.
    more = ['--no-restore', '--no-dependencies'] if built else []
    p = subprocess.run(['dotnet', 'build', here, '-nologo', '-clp:ErrorsOnly', '-clp:NoSummary', '-p:SkipFixpointCheck=true'] + more,
                       capture_output=True, text=True)
    built.append(p.returncode)
    errors = {}
    other = []
    for line in p.stdout.splitlines():
        m = err.match(line.strip())
        if not m:
            if ' error ' in line: other.append(line.strip())
            continue
        path = os.path.relpath(os.path.normpath(m.group(1)), root).replace(os.sep, '/')
        if re.match(r'^\d\d\d_', path) and path not in errors:
            errors[path] = '%s: %s' % (m.group(3), m.group(4)[:80])
        elif not re.match(r'^\d\d\d_', path):
            other.append(line.strip())
    return p.returncode, errors, other

decl = re.compile(r'\b(?:class|struct|interface|enum|record|delegate\s+[\w<>\[\],.? ]+?)\s+(\w+)|^\s*namespace\s+([\w.]+)', re.M)

def declared(files):
    names = set()
    for f in files:
        try: text = open(os.path.join(root, f), encoding='utf-8-sig', errors='replace').read()
        except OSError: continue
        for m in decl.finditer(text):
            if m.group(1): names.add(m.group(1))
            else: names.update(m.group(2).split('.'))
    return names

def quoted_names(reason):
    return set(re.findall(r"'([A-Za-z_]\w*)", reason))

def grow(left, extra):
    import glob
    every = set(os.path.relpath(f, root).replace(os.sep, '/') for f in glob.glob(os.path.join(root, '[0-9][0-9][0-9]_*', 'src', '**', '*.cs'), recursive=True))
    tried = {}
    names = declared(every - set(left))
    todo = set(f for f in extra if f in left)
    n = 0
    while True:
        todo |= set(f for f, r in left.items() if quoted_names(r) & names and tried.get(f) != r)
        if not todo: break
        for f in todo: tried[f] = left.pop(f)
        write_list(left)
        n += 1
        rc, errors, other = build()
        left.update(errors)
        while errors:
            write_list(left)
            rc, errors, other = build()
            left.update(errors)
        print('grow %d: tried %d, %d came in, %d left out' % (n, len(todo), len(todo - set(left)), len(left)), flush=True)
        names = declared(todo - set(left))
        todo = set()
    write_list(left)
    return left

def main():
    left = read_list() if '--quick' in sys.argv else {}
    if '--from' in sys.argv:
        lists = [read_list(a) for a in sys.argv[sys.argv.index('--from') + 1:]]
        left = {f: r for f, r in lists[0].items() if all(f in l for l in lists[1:])}
    if '--grow' in sys.argv:
        left = grow(read_list(), [a for a in sys.argv[sys.argv.index('--grow') + 1:]])
    write_list(left)
    n = 0
    while True:
        n += 1
        rc, errors, other = build()
        print('round %d: %d files with errors, %d left out' % (n, len(errors), len(left)), flush=True)
        if not errors:
            if rc != 0:
                print('\n'.join(other[:40])); sys.exit(1)
            break
        left.update(errors)
        write_list(left)
    print('done: %d files left out' % len(left))

main()
