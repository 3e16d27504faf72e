# Stand-in for the AWS service endpoints: moto's server (from the machine's Python) with two changes that make
# its EC2 answers look like an account's:
#   - instances carry CpuOptions (CoreCount, ThreadsPerCore from the instance type), which AWS always returns
#     and moto leaves out;
#   - moto's built-in sample AMIs (and their ~1200 snapshots per region) are not loaded.
# Usage, like moto's own: python3 stubs/moto/moto_server.py -H 127.0.0.1 -p PORT
# Clients reach it through AWS_ENDPOINT_URL=http://127.0.0.1:PORT.
import os
import sys

os.environ.setdefault("MOTO_EC2_LOAD_DEFAULT_AMIS", "false")

from moto.ec2.models.instance_types import INSTANCE_TYPES  # noqa: E402
from moto.ec2.models.instances import Instance  # noqa: E402
from moto.server import main  # noqa: E402


def _cpu_options(instance):
    info = INSTANCE_TYPES.get(instance.instance_type, {}).get("VCpuInfo", {})
    return {"CoreCount": info.get("DefaultCores", 1), "ThreadsPerCore": info.get("DefaultThreadsPerCore", 1)}


Instance.cpu_options = property(_cpu_options)

if __name__ == "__main__":
    main(sys.argv[1:])
