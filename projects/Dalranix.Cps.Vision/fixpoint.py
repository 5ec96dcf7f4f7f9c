#!/usr/bin/env python3
"""Writes LeftOut.props: builds the core project, leaves out every first-commit file that has an
error (with its first error as the reason) and builds again, until the build is clean. A XAML page
(.xaml) and its code-behind (X.xaml.cs, else the .cs files beside it that declare its x:Class) go
out together:
an error in either, or in the page's generated code, leaves out both, the other one with the reason
"with <file>: <error>". Of pages that share a file name only one builds (see same_names).

  python3 projects/Dalranix.Cps.Vision/fixpoint.py           start from all files (full run)
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --quick   start from the current list
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --from A.props B.props
                                      start from the files that every given list leaves out
  python3 projects/Dalranix.Cps.Vision/fixpoint.py --grow [FILE...]
                                      start from the current list and try again the given files and
                                      every listed file whose reason names a type or namespace that a
                                      file changed on this branch (against main) declares, then one that
                                      a file brought in declares, repeated while files come in (much
                                      faster than a full run; a file that waits on something else, such
                                      as an enum member, is tried again only when named)
"""
import glob, os, re, subprocess, sys, html, time

here = os.path.dirname(os.path.abspath(__file__))
root = os.path.normpath(os.path.join(here, '..', '..'))
props = os.path.join(here, 'LeftOut.props')
err = re.compile(r'^(.*?)\((\d+),\d+\): error (\w+): (.*?)(?: \[[^\]]*\])?$')

def read_list(path=props):
    out = {}
    if os.path.exists(path):
        for m in re.finditer(r'<(?:Compile|Page) Remove="\$\(RepoRoot\)([^"]+)" Reason="([^"]*)"', open(path, encoding='utf-8').read()):
            out[m.group(1)] = html.unescape(m.group(2))
    return out

def write_list(left):
    lines = ['<Project>', '  <!-- Written by fixpoint.py: files of the first commit left out of the core for now, each with its first error. -->', '  <ItemGroup>']
    for f in sorted(left):
        lines.append('    <%s Remove="$(RepoRoot)%s" Reason="%s" />' % ('Page' if f.endswith('.xaml') else 'Compile', f, html.escape(left[f], quote=True)))
    lines += ['  </ItemGroup>', '</Project>', '']
    open(props, 'w', encoding='utf-8', newline='\n').write('\n'.join(lines))

built = []
seconds = []

# The core's pages (the same parts as its .cs files, see the project file) and their code-behind.
programs = re.compile(r'^(?:00[1258]|010|021|025|030|034|036|051)_|^003_[^/]*/src/DxfImport/|^022_[^/]*/src/Phx/App\.xaml')
pages = {}      # page -> its code-behind files
behind = {}     # code-behind file -> its page

def find_pages():
    klass = re.compile(r'x:Class="([\w.]+)"')
    for x in sorted(glob.glob(os.path.join(root, '[0-9][0-9][0-9]_*', 'src', '**', '*.xaml'), recursive=True)):
        page = os.path.relpath(x, root).replace(os.sep, '/')
        if programs.match(page): continue
        m = klass.search(open(x, encoding='utf-8-sig', errors='replace').read())
        cbs = [page + '.cs'] if os.path.exists(x + '.cs') else []
        if m and not cbs:
            ns, _, name = m.group(1).rpartition('.')
            decl = re.compile(r'\bclass\s+%s\b' % re.escape(name))
            for c in sorted(glob.glob(os.path.join(os.path.dirname(x), '*.cs'))):
                text = open(c, encoding='utf-8-sig', errors='replace').read()
                c = os.path.relpath(c, root).replace(os.sep, '/')
                if c not in cbs and decl.search(text) and re.search(r'\bnamespace\s+%s\b' % re.escape(ns), text):
                    cbs.append(c)
        pages[page] = cbs
        for c in cbs: behind[c] = page

def same_names(left, tried=()):
    """Leaves out every page but the first of those that share a file name: the markup compiler
    writes the generated code of a page outside the project folder under its file name alone, so
    the later one would overwrite the first one's. A page that built before comes before one that is
    tried again; LeftOut.Fixed.props picks the one to build for good."""
    fixed = read_list(os.path.join(here, 'LeftOut.Fixed.props'))
    seen = {}
    for page in sorted(pages, key=lambda p: (p in tried, p)):
        if page in left or page in fixed: continue
        name = page.rsplit('/', 1)[-1].lower()
        if name in seen: left[page] = 'shares its file name with %s' % seen[name]
        else: seen[name] = page
    return left

def pair(left):
    """Leaves out the partner of every page or code-behind left out (page with its code-behind)."""
    for f in list(left):
        if f in pages: others = pages[f]
        elif f in behind: others = [behind[f]] + [c for c in pages[behind[f]] if c != f]
        else: continue
        reason = left[f] if left[f].startswith('with ') else 'with %s: %s' % (f.rsplit('/', 1)[-1], left[f])
        for o in others:
            if o not in left: left[o] = reason
    return left

def partners(files):
    out = set(files)
    for f in files:
        if f in pages: out.update(pages[f])
        elif f in behind: out.add(behind[f]); out.update(pages[behind[f]])
    return out

def generated_page(path):
    """The page whose generated code (obj/.../X.g.cs) a path is, from its '#pragma checksum' line."""
    try: head = open(path, encoding='utf-8-sig', errors='replace').read(2000)
    except OSError: return None
    m = re.search(r'#pragma checksum "([^"]+\.xaml)"', head)
    if not m: return None
    x = os.path.normpath(os.path.join(os.path.dirname(path), m.group(1).replace('\\', '/')))
    return os.path.relpath(x, root).replace(os.sep, '/')

def build(quick=True):
    start = time.time()
    # The first build restores and builds the stand-ins it references; the later ones build the core alone.
    more = ['--no-restore', '--no-dependencies'] if built else []
    # A quick build compiles the code once, without the pages that name the core's own types
    # (FixpointQuick in the project file); a full one compiles it twice, as every build of the
    # project does: once to read those pages against, once with them.
    if quick: more.append('-p:FixpointQuick=true')
    p = subprocess.run(['dotnet', 'build', here, '-nologo', '-clp:ErrorsOnly', '-clp:NoSummary', '-p:SkipFixpointCheck=true'] + more,
                       capture_output=True, text=True)
    built.append(p.returncode)
    seconds.append(time.time() - start)
    errors = {}
    other = []
    for line in p.stdout.splitlines():
        m = err.match(line.strip())
        if not m:
            if ' error ' in line: other.append(line.strip())
            continue
        path = os.path.relpath(os.path.normpath(m.group(1)), root).replace(os.sep, '/')
        if path.endswith('.cs') and '/obj/' in '/' + path:
            path = generated_page(os.path.join(root, path)) or path
        if re.match(r'^\d\d\d_', path) and path not in errors:
            errors[path] = '%s: %s' % (m.group(3), m.group(4)[:80])
        elif not re.match(r'^\d\d\d_', path):
            other.append(line.strip())
    pair(errors)
    return p.returncode, errors, other

decl = re.compile(r'\b(?:class|struct|interface|enum|record|delegate\s+[\w<>\[\],.? ]+?)\s+(\w+)|^\s*namespace\s+([\w.]+)', re.M)

def declared(files):
    names = set()
    for f in files:
        try: text = open(os.path.join(root, f), encoding='utf-8-sig', errors='replace').read()
        except OSError: continue
        if f.endswith('.xaml'):
            # A page declares its class, InitializeComponent and a field for each named element.
            names.update(m.group(1).rsplit('.', 1)[-1] for m in re.finditer(r'\bx:Class="([\w.]+)"', text))
            names.update(re.findall(r'\s(?:x:)?Name="(\w+)"', text))
            if 'x:Class=' in text: names.add('InitializeComponent')
            continue
        for m in decl.finditer(text):
            if m.group(1): names.add(m.group(1))
            else: names.update(m.group(2).split('.'))
    return names

def quoted_names(reason):
    # The last part of each quoted name ('Phx.Components.X' gives X only): the leading namespace
    # parts would match nearly every reason and make a grow try most left-out files.
    # The namespace a name is missing from exists already: it is no lead.
    reason = re.sub(r"namespace '[\w.]+'", '', reason)
    return set(re.findall(r"'(?:\w+\.)*([A-Za-z_]\w*)(?=['<(])", reason))

def grow(left, extra):
    tried = {}
    # The files changed on this branch (the parts' files and the stand-ins): the names they declare
    # start the search, and the changed pages are tried again too (land.sh names only the .cs files).
    p = subprocess.run(['git', 'diff', '--name-only', 'main', '--', '[0-9][0-9][0-9]_*', 'stubs'], cwd=root, capture_output=True, text=True)
    changed = set(p.stdout.split())
    names = declared(changed - set(left))
    todo = set(f for f in list(extra) + [f for f in changed if f.endswith('.xaml')] if f in left)
    n = 0
    while True:
        todo |= set(f for f, r in left.items() if quoted_names(r) & names and tried.get(f) != r)
        todo = partners(todo) & set(left)
        if not todo: break
        for f in todo: tried[f] = left.pop(f)
        pair(same_names(left, todo))
        write_list(left)
        n += 1
        rc, errors, other = build()
        left.update(errors)
        while errors:
            write_list(left)
            rc, errors, other = build()
            left.update(errors)
        print('grow %d: tried %d, %d came in, %d left out (builds: %s s)' % (n, len(todo), len(todo - set(left)), len(left), ' '.join('%d' % t for t in seconds)), flush=True)
        names = declared(todo - set(left))
        todo = set()
    write_list(left)
    return left

def main():
    find_pages()
    left = read_list() if '--quick' in sys.argv else {}
    if '--from' in sys.argv:
        lists = [read_list(a) for a in sys.argv[sys.argv.index('--from') + 1:]]
        left = {f: r for f, r in lists[0].items() if all(f in l for l in lists[1:])}
    if '--grow' in sys.argv:
        left = grow(pair(read_list()), [a for a in sys.argv[sys.argv.index('--grow') + 1:]])
    write_list(pair(same_names(left)))
    n = 0
    while True:
        n += 1
        rc, errors, other = build()
        if not errors: rc, errors, other = build(quick=False)
        print('round %d: %d files with errors, %d left out' % (n, len(errors), len(left)), flush=True)
        if not errors:
            if rc != 0:
                print('\n'.join(other[:40])); sys.exit(1)
            break
        left.update(errors)
        write_list(left)
    print('done: %d files left out (%d builds, %ds)' % (len(left), len(built), sum(seconds)))

main()
