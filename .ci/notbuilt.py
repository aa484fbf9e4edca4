#!/usr/bin/env python3
"""Rewrites src/NotBuilt.props: builds src/Game.csproj with every file of src in, leaves out each file that
reports an error (with that error as its reason), and repeats until the build passes. Run it when a change
may let files in; the list it writes only shrinks as the missing classes come.
Usage: python3 .ci/notbuilt.py [--keep FILE...]   (run from the checkout's top folder)"""
import os, re, subprocess, sys, xml.sax.saxutils as sx

PROPS = "src/NotBuilt.props"
ERR = re.compile(r"^(?:/[^(]*?/)?src/(?P<file>[^(]+\.cs)\(\d+,\d+\): error (?P<code>CS\d+): (?P<msg>.*?)(?: \[[^\]]*\])?$")


def write(out):
    lines = ["<Project>", "  <!-- Files of src/ left out of the build, each with its reason (python3 .ci/notbuilt.py). -->", "  <ItemGroup>"]
    for f in sorted(out):
        lines.append('    <Compile Remove="%s" /><!-- %s -->' % (sx.escape(f), out[f].replace("--", "- -")))
    lines += ["  </ItemGroup>", "</Project>", ""]
    open(PROPS, "w").write("\n".join(lines))


def reason(code, msg):
    m = re.search(r"'([^']+)'", msg)
    if code in ("CS0246", "CS0234", "CS0103") and m:
        return "uses %s, which is not declared yet" % m.group(1)
    return ("%s: %s" % (code, msg))[:160]


def main():
    keep = dict((a, "kept out by hand") for a in sys.argv[1:] if a != "--keep")
    out = dict(keep)
    for rnd in range(60):
        write(out)
        r = subprocess.run(["dotnet", "build", "src/Game.csproj", "-nologo", "-v:q", "-clp:NoSummary"],
                           capture_output=True, text=True)
        bad = {}
        for line in r.stdout.splitlines():
            m = ERR.match(line.strip())
            if m and m.group("file") not in out:
                bad.setdefault(m.group("file"), reason(m.group("code"), m.group("msg")))
        if not bad:
            if r.returncode != 0:
                sys.stdout.write(r.stdout[-4000:])
                sys.exit("build fails with errors outside src/")
            break
        out.update(bad)
        print("round %d: %d more left out, %d in all" % (rnd + 1, len(bad), len(out)), flush=True)
    total = sum(1 for d, _, fs in os.walk("src") for f in fs if f.endswith(".cs") and "/obj" not in d and "/bin" not in d)
    print("files in src: %d, built: %d, left out: %d" % (total, total - len(out), len(out)))


if __name__ == "__main__":
    main()
