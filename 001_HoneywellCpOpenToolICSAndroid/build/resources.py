#!/usr/bin/env python3
"""Makes the app's Resource class from Resources/ and the manifest, as the Xamarin build does.

Usage: resources.py PROJECT_DIR WORK_DIR NAMESPACE OUTPUT_CS [FRAMEWORK_APK]

aapt wants lower-case file names, so file resources (layout, drawable, menu, ...) are copied to
WORK_DIR/res under lower-case names, with their @type/Name references lowered to match. aapt then
writes R.txt, whose names are mapped back to the file names' own casing, and each resource type
becomes a nested class of int constants (Resource.Layout, Resource.Id, Resource.String, ...).
"""
import os, re, shutil, subprocess, sys

# Resource types whose class is not the type name capitalized.
CLASS_NAMES = {'anim': 'Animation', 'bool': 'Boolean', 'dimen': 'Dimension'}


def main(project_dir, work_dir, namespace, output_cs, framework='/usr/share/android-framework-res/framework-res.apk'):
    source = os.path.join(project_dir, 'Resources')
    staged = os.path.join(work_dir, 'res')
    shutil.rmtree(staged, ignore_errors=True)
    original = {}  # (type, lower-case name) -> file name as written
    for folder in sorted(os.listdir(source)):
        kind = folder.split('-')[0]
        os.makedirs(os.path.join(staged, folder))
        for name in sorted(os.listdir(os.path.join(source, folder))):
            stem, ext = os.path.splitext(name)
            target = name if kind == 'values' else stem.lower() + ext
            if kind != 'values':
                original[(kind, stem.lower())] = stem
            shutil.copyfile(os.path.join(source, folder, name), os.path.join(staged, folder, target))
    manifest = os.path.join(work_dir, 'AndroidManifest.xml')
    shutil.copyfile(os.path.join(project_dir, 'Properties', 'AndroidManifest.xml'), manifest)

    # References to file resources are lowered like the files themselves.
    reference = re.compile(r'@(\+?)(anim|drawable|layout|menu|mipmap|xml|raw|font)/([A-Za-z0-9_.]+)')
    for folder, _, files in os.walk(work_dir):
        for name in files:
            if name.endswith('.xml'):
                path = os.path.join(folder, name)
                with open(path, encoding='utf-8') as f:
                    text = f.read()
                lowered = reference.sub(lambda m: '@' + m.group(1) + m.group(2) + '/' + m.group(3).lower(), text)
                if lowered != text:
                    with open(path, 'w', encoding='utf-8') as f:
                        f.write(lowered)

    generated = os.path.join(work_dir, 'gen')
    os.makedirs(generated, exist_ok=True)
    subprocess.run(['aapt', 'package', '-f', '-m', '-M', manifest, '-S', staged, '-I', framework,
                    '-J', generated, '--output-text-symbols', work_dir], check=True)

    classes = {}
    with open(os.path.join(work_dir, 'R.txt'), encoding='utf-8') as f:
        for line in f:
            parts = line.split()
            if len(parts) != 4 or parts[0] != 'int' or parts[1] == 'styleable':
                continue
            _, kind, name, value = parts
            name = original.get((kind, name), name)
            classes.setdefault(CLASS_NAMES.get(kind, kind.capitalize()), []).append((name, value))

    lines = ['// Generated at build time by build/resources.py from aapt\'s R.txt. Do not edit.',
             'namespace ' + namespace, '{', '    public partial class Resource', '    {']
    for cls in sorted(classes):
        lines.append('        public partial class ' + cls)
        lines.append('        {')
        for name, value in classes[cls]:
            lines.append('            public const int ' + name + ' = ' + value + ';')
        lines.append('        }')
    lines += ['    }', '}', '']
    os.makedirs(os.path.dirname(output_cs), exist_ok=True)
    with open(output_cs, 'w', encoding='utf-8') as f:
        f.write('\n'.join(lines))


if __name__ == '__main__':
    main(*sys.argv[1:])
