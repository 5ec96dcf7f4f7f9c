#!/usr/bin/env python3
"""Writes LeftOut.props: builds the core project, leaves out every first-commit file that has an
error (with its first error as the reason) and builds again, until the build is clean.

  python3 projects/Dalranix.Cps.Vision/fixpoint.py           start from all files (full run)
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --quick   start from the current list
"""
import os, re, subprocess, sys, html

here = os.path.dirname(os.path.abspath(__file__))
root = os.path.normpath(os.path.join(here, '..', '..'))
props = os.path.join(here, 'LeftOut.props')
err = re.compile(r'^(.*?)\((\d+),\d+\): error (\w+): (.*?)(?: \[[^\]]*\])?$')

def read_list():
    out = {}
    if os.path.exists(props):
        for m in re.finditer(r'<Compile Remove="\$\(RepoRoot\)([^"]+)" Reason="([^"]*)"', open(props, encoding='utf-8').read()):
            out[m.group(1)] = html.unescape(m.group(2))
    return out

def write_list(left):
    lines = ['<Project>', '  <!-- Written by fixpoint.py: files of the first commit left out of the core for now, each with its first error. -->', '  <ItemGroup>']
    for f in sorted(left):
        lines.append('    <Compile Remove="$(RepoRoot)%s" Reason="%s" />' % (f, html.escape(left[f], quote=True)))
    lines += ['  </ItemGroup>', '</Project>', '']
    open(props, 'w', encoding='utf-8', newline='\n').write('\n'.join(lines))

def build():
    p = subprocess.run(['dotnet', 'build', here, '-nologo', '-clp:ErrorsOnly', '-clp:NoSummary', '-p:SkipFixpointCheck=true'],
                       capture_output=True, text=True)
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

def main():
    left = read_list() if '--quick' in sys.argv else {}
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
